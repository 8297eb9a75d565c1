/*
 * A read-only Android label that shows a TextWidget. OnWidgetChanged clears the previous
 * subscriptions and subscribes to the new widget's text, color, size, alignment, line mode,
 * ellipsis and font. Several handlers take no argument and read the current widget from
 * WidgetValue. They therefore rely on subscriptions existing only while a non-null widget is
 * bound, which OnWidgetChanged arranges by clearing first and returning early on null.
 */
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using Widgets.Core;

namespace Widgets.Droid {
  internal class TextWidgetView: TextView, IWidgetView {
    private readonly ViewFactory _factory;
    private readonly Utils.CompositeDisposable _disposables = new();

    public readonly BindableValue<TextWidget> WidgetValue = new(null);
    public global::Android.Views.View AndroidView => this;
    public AWidget Widget { get => WidgetValue.Value; set => WidgetValue.Value = (TextWidget)value; }

    public TextWidgetView(ViewFactory factory): base(factory.Context) {
      _factory = factory;
      LayoutParameters = new FrameLayout.LayoutParams(0, 0);
      // Turning off clicks, long clicks and the touch listener keeps the label from acting on
      // presses.
      Clickable = false;
      LongClickable = false;
      SetOnTouchListener(null);
      Background = new ColorDrawable(global::Android.Graphics.Color.Transparent);
      SetPadding(0, 0, 0, 0);
      WidgetValue.Changed += OnWidgetChanged;
    }

    private void OnWidgetChanged() {
      _disposables.Clear();
      TextWidget w = WidgetValue.Value;
      if(w == null)
        return;
      w.BasicSubscriptions(this, _factory, _disposables);
      w.TextValue.Subscribe(OnTextChanged, _disposables);
      w.TextColorValue.Subscribe(OnTextColorChanged, _disposables);
      w.TextSizeValue.Subscribe(OnTextSizeChanged, _disposables);
      w.HorizontalTextAlignmentValue.Subscribe(OnTextAlignChanged, _disposables);
      // Both alignment values feed the same handler, which rebuilds gravity from both axes each
      // time either one changes.
      w.VerticalTextAlignmentValue.Subscribe(OnTextAlignChanged, _disposables);
      w.MultilineValue.Subscribe(OnMultilineChanged, _disposables);
      w.EllipsizeValue.Subscribe(OnEllipsizeChanged, _disposables);
      w.FontValue.Subscribe(OnFontChanged, _disposables);
    }

    private void OnMultilineChanged(bool value) {
      // Multiline allows int.MaxValue lines and turns single-line mode off. Otherwise the label is
      // limited to one single line.
      SetMaxLines(value ? int.MaxValue : 1);
      SetSingleLine(!value);
    }

    private void OnEllipsizeChanged(bool value) {
      // True cuts overflowing text at the end with an ellipsis. False selects Marquee.
      Ellipsize = value ? global::Android.Text.TextUtils.TruncateAt.End : global::Android.Text.TextUtils.TruncateAt.Marquee;
    }

    private void OnTextSizeChanged() {
      TextSize = WidgetValue.Value.TextSize;
    }

    private void OnTextChanged() {
      Text = WidgetValue.Value.Text;
    }

    private void OnTextAlignChanged() {
      // Each axis adds at most one flag. For example, Right horizontally with Bottom vertically
      // gives Right|Bottom. TopLeft is handled like Center on both axes. An axis whose value
      // matches no case contributes no flag.
      GravityFlags gravity = GravityFlags.NoGravity;
      switch(WidgetValue.Value.HorizontalTextAlignment) {
        case Widgets.Core.TextAlignment.Left:
          gravity |= GravityFlags.Left;
          break;
        case Widgets.Core.TextAlignment.Center:
        case Widgets.Core.TextAlignment.TopLeft:
          gravity |= GravityFlags.Center;
          break;
        case Widgets.Core.TextAlignment.Right:
          gravity |= GravityFlags.Right;
          break;
      }
      switch(WidgetValue.Value.VerticalTextAlignment) {
        case Widgets.Core.TextAlignment.Bottom:
          gravity |= GravityFlags.Bottom;
          break;
        case Widgets.Core.TextAlignment.Center:
        case Widgets.Core.TextAlignment.TopLeft:
          gravity |= GravityFlags.CenterVertical;
          break;
        case Widgets.Core.TextAlignment.Top:
          gravity |= GravityFlags.Top;
          break;
      }
      Gravity = gravity;
    }

    private void OnTextColorChanged() {
      SetTextColor(WidgetValue.Value.TextColor.ToAndroidColor());
    }

    private void OnFontChanged(IFont? font) {
      var androidFont = ((Font?)font)?.Typeface;
      SetTypeface(androidFont, global::Android.Graphics.TypefaceStyle.Normal);
    }
  }
}
