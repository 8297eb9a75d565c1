/*
 * An Android single-line text field that shows a TextInputWidget and reports user input back to
 * it. Text, focus and selection go through TwoWayBinding objects. Each binding is built from
 * WidgetValue, a selector for one widget value and a writer that applies that value to the view.
 * The view's own events push values back through SetValueFromView. Hint, size, color, input type
 * and font only flow from the widget to the view. They are subscribed in OnWidgetChanged, which
 * runs whenever WidgetValue changes.
 */
using Android.Graphics.Drawables;
using Android.Text;
using Android.Views.InputMethods;
using Android.Widget;
using System;
using Widgets.Core;

namespace Widgets.Droid {
  internal class TextInputWidgetView: EditText, IWidgetView {
    private readonly ViewFactory _factory;
    /// <summary>
    /// Holds every subscription to the currently bound widget. It is cleared on each widget change,
    /// so a previous widget stops driving this view.
    /// </summary>
    private readonly Utils.CompositeDisposable _disposables = new();

    public readonly BindableValue<TextInputWidget> WidgetValue = new(null);
    public global::Android.Views.View AndroidView => this;
    public AWidget Widget { get => WidgetValue.Value; set => WidgetValue.Value = (TextInputWidget)value; }
    private TwoWayBinding<TextInputWidget, string> _textTWB;
    private TwoWayBinding<TextInputWidget, bool> _focusTWB;
    private TwoWayBinding<TextInputWidget, (int, int)> _selectionTWB;

    public TextInputWidgetView(ViewFactory factory): base(factory.Context) {
      _factory = factory;
      // These are zero-size placeholders. ApplyPosition casts LayoutParameters to
      // FrameLayout.LayoutParams to set the real size, so the type must stay
      // FrameLayout.LayoutParams.
      LayoutParameters = new FrameLayout.LayoutParams(0, 0);
      SetMaxLines(1);
      Background = new ColorDrawable(global::Android.Graphics.Color.Transparent);
      SetPadding(0, 0, 0, 0);
      TextChanged += TextInputWidgetView_TextChanged;
      KeyPress += TextInputWidgetView_KeyPress;
      FocusChange += TextInputWidgetView_FocusChange;
      WidgetValue.Changed += OnWidgetChanged;
      _textTWB = new TwoWayBinding<TextInputWidget, string>(
         WidgetValue,
         w => w.TextValue,
         v => Text = v
      );
      _focusTWB = new TwoWayBinding<TextInputWidget, bool>(
        WidgetValue,
        w => w.FocusedValue,
        WriteFocused
      );
      _selectionTWB = new TwoWayBinding<TextInputWidget, (int, int)>(
        WidgetValue,
        w => w.SelectionValue,
        v => SetSelection(v.Item1, v.Item2)
      );
    }

    private void TextInputWidgetView_KeyPress(object? sender, KeyEventArgs e) {
      // Enter arrives as a Down and an Up event, and acting only on Down fires EditAccepted once
      // per press.
      if(e.KeyCode == global::Android.Views.Keycode.Enter && e.Event?.Action == global::Android.Views.KeyEventActions.Down) {
        TextInputWidget w = WidgetValue.Value;
        if(w != null) {
          w.EditAccepted.Fire();
          w.FocusedValue.Value = false;
        }
      }
      // Left unhandled so EditText still runs its default key processing.
      e.Handled = false;
    }

    private void OnWidgetChanged() {
      _disposables.Clear();
      TextInputWidget w = WidgetValue.Value;
      if(w == null)
        return;
      w.BasicSubscriptions(this, _factory, _disposables);
      w.HintValue.Subscribe(OnHintChanged, _disposables);
      w.TextSizeValue.Subscribe(OnTextSizeChanged, _disposables);
      w.TextColorValue.Subscribe(OnTextColorChanged, _disposables);
      w.InputTypeValue.Subscribe(OnInputTypeChanged, _disposables);
      w.FontValue.Subscribe(OnFontChanged, _disposables);
      _disposables.Add(w.SelectAll.Add(OnSelectAllCallback));
    }

    private void OnHintChanged(string value) {
      Hint = value;
    }

    private void TextInputWidgetView_TextChanged(object? sender, global::Android.Text.TextChangedEventArgs e) {
      // Interpolation turns the character sequence into a string, and a null e.Text becomes an
      // empty string.
      _textTWB.SetValueFromView($"{e.Text}");
    }

    private void OnTextColorChanged(RgbaColor value) {
      SetTextColor(value.ToAndroidColor());
      // The hint uses the text color at alpha 0x7f (127 of 255), about half opacity.
      SetHintTextColor(value.WithAlpha(0x7f).ToAndroidColor());
    }

    private void OnTextSizeChanged(float value) {
      TextSize = value;
    }

    private void OnFontChanged(IFont? font) {
      var androidFont = ((Font?)font)?.Typeface;
      SetTypeface(androidFont, global::Android.Graphics.TypefaceStyle.Normal);
    }

    /// <summary>
    /// Password and Email stay in the text class with a variation, and Phone switches to the phone
    /// class. Any other value gives plain text.
    /// </summary>
    private void OnInputTypeChanged(TextInputWidget.InputTypes value) {
      switch(value) {
        case TextInputWidget.InputTypes.Password:
          InputType = InputTypes.ClassText | InputTypes.TextVariationPassword;
          break;
        case TextInputWidget.InputTypes.Phone:
          InputType = InputTypes.ClassPhone;
          break;
        case TextInputWidget.InputTypes.Email:
          InputType = InputTypes.ClassText | InputTypes.TextVariationEmailAddress;
          break;
        default:
          InputType = InputTypes.ClassText;
          break;
      }
    }

    private void TextInputWidgetView_FocusChange(object? sender, FocusChangeEventArgs e) {
      _focusTWB.SetValueFromView(e.HasFocus);
    }

    /// <summary>
    /// Writer for the focus binding. Focusing also asks for the soft keyboard, and unfocusing hides
    /// it. Any exception from the input method manager is swallowed, so the focus change itself
    /// still takes effect.
    /// </summary>
    private void WriteFocused(bool value) {
      if(value) {
        RequestFocus();
        try {
          (Context.GetSystemService(global::Android.Content.Context.InputMethodService) as InputMethodManager)!.ShowSoftInput(this, ShowFlags.Implicit);
        } catch(Exception) { }
      } else {
        ClearFocus();
        try {
          (Context.GetSystemService(global::Android.Content.Context.InputMethodService) as InputMethodManager)!.HideSoftInputFromWindow(WindowToken, HideSoftInputFlags.None);
        } catch(Exception) { }
      }
    }

    private void OnSelectAllCallback() {
      SelectAll();
    }

    protected override void OnSelectionChanged(int selStart, int selEnd) {
      // The null-conditional covers calls made before the constructor has assigned _selectionTWB,
      // such as ones made during EditText's own construction.
      _selectionTWB?.SetValueFromView((selStart, selEnd));
      base.OnSelectionChanged(selStart, selEnd);
    }
  }
}
