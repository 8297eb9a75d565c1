/*
 * A multi-line Android text field for a TextMultilineInputWidget. User edits are written to the
 * widget's Text, and the widget's TextValue subscription writes the text back to the view. The
 * _textUpdateBlocked flag stops a user edit from echoing back into the view. Hint, size, color and
 * font flow one way from the widget. Focus and select-all are driven by widget signals whose
 * registrations live in _disposables with the other subscriptions.
 */
using Android.Graphics.Drawables;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using System;
using Widgets.Core;

namespace Widgets.Droid {
  internal class TextMultilineInputWidgetView: EditText, IWidgetView {
    private readonly ViewFactory _factory;
    private readonly Utils.CompositeDisposable _disposables = new();

    public readonly BindableValue<TextMultilineInputWidget> WidgetValue = new(null);
    public global::Android.Views.View AndroidView => this;
    public AWidget Widget { get => WidgetValue.Value; set => WidgetValue.Value = (TextMultilineInputWidget)value; }

    /// <summary>
    /// This is true only while a user edit is being copied into the widget. During that time
    /// OnTextChanged skips reassigning Text, which would raise TextChanged again.
    /// </summary>
    private bool _textUpdateBlocked = false;

    public TextMultilineInputWidgetView(ViewFactory factory): base(factory.Context) {
      _factory = factory;
      // The view keeps this FrameLayout.LayoutParams type because ApplyPosition casts to it.
      LayoutParameters = new FrameLayout.LayoutParams(0, 0);
      Background = new ColorDrawable(global::Android.Graphics.Color.Transparent);
      SetPadding(0, 0, 0, 0);
      InputType = global::Android.Text.InputTypes.ClassText | global::Android.Text.InputTypes.TextFlagMultiLine;
      Gravity = GravityFlags.Top | GravityFlags.Left;
      // Text beyond 100 lines is not shown, even though the input itself is multi-line.
      SetMaxLines(100);
      TextChanged += TextMultilineInputWidgetView_TextChanged;
      WidgetValue.Changed += OnWidgetChanged;
    }

    private void TextMultilineInputWidgetView_TextChanged(object? sender, global::Android.Text.TextChangedEventArgs e) {
      TextMultilineInputWidget w = WidgetValue.Value;
      if(w == null)
        return;
      // The finally block clears the flag even when setting w.Text throws, so later widget text
      // updates are not ignored for good.
      try {
        _textUpdateBlocked = true;
        w.Text = $"{e.Text}";
      } finally {
        _textUpdateBlocked = false;
      }
    }

    private void OnWidgetChanged() {
      _disposables.Clear();
      TextMultilineInputWidget w = WidgetValue.Value;
      if(w == null)
        return;
      w.BasicSubscriptions(this, _factory, _disposables);
      w.HintValue.Subscribe(OnHintChanged, _disposables);
      w.TextValue.Subscribe(OnTextChanged, _disposables);
      w.TextSizeValue.Subscribe(OnTextSizeChanged, _disposables);
      w.TextColorValue.Subscribe(OnTextColorChanged, _disposables);
      w.FontValue.Subscribe(OnFontChanged, _disposables);
      // Each Add returns a registration that goes into _disposables, so the signals are detached
      // when the widget changes.
      _disposables.Add(w.ClearFocus.Add(OnClearFocusCallback));
      _disposables.Add(w.RequestFocus.Add(OnRequestFocusCallback));
      _disposables.Add(w.SelectAll.Add(OnSelectAllCallback));
    }

    private void OnHintChanged(string value) {
      Hint = value;
    }

    private void OnTextChanged(string value) {
      if(_textUpdateBlocked)
        return;
      Text = value;
    }

    private void OnTextColorChanged(RgbaColor value) {
      SetTextColor(value.ToAndroidColor());
      SetHintTextColor(value.WithAlpha(0x7f).ToAndroidColor());
    }

    private void OnFontChanged(IFont? font) {
      var androidFont = ((Font?)font)?.Typeface;
      SetTypeface(androidFont, global::Android.Graphics.TypefaceStyle.Normal);
    }

    private void OnTextSizeChanged(float value) {
      TextSize = value;
    }

    /// <summary>
    /// The soft keyboard is hidden along with clearing focus. Exceptions from the input method
    /// manager are swallowed.
    /// </summary>
    private void OnClearFocusCallback() {
      ClearFocus();
      try {
        (Context.GetSystemService(global::Android.Content.Context.InputMethodService) as InputMethodManager)!.HideSoftInputFromWindow(WindowToken, HideSoftInputFlags.None);
      } catch(Exception) { }
    }

    /// <summary>
    /// Requesting focus also asks the input method manager to show the keyboard. Any failure there
    /// is ignored.
    /// </summary>
    private void OnRequestFocusCallback() {
      RequestFocus();
      try {
        (Context.GetSystemService(global::Android.Content.Context.InputMethodService) as InputMethodManager)!.ShowSoftInput(this, ShowFlags.Implicit);
      } catch(Exception) { }
    }

    private void OnSelectAllCallback() {
      SelectAll();
    }
  }
}
