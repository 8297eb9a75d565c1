/*
 * Shows any widget as a solid magenta rectangle. Binding through WidgetValue accepts every AWidget
 * without a cast and only renews the widget's basic subscriptions. The widget's own content is
 * never drawn, and OnDraw fills the whole view with magenta every time.
 */
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using ALGraphics = Android.Graphics;
using Core = Widgets.Core;

namespace Widgets.Droid
{
    /// <summary>
    /// Visualizes any widget with magenta color.
    /// </summary>
    class MagentaWidgetView : Android.Views.View, IWidgetView
    {
        private readonly ViewFactory _factory;

        public Android.Views.View AndroidView => this;

        public Core.AWidget Widget
        {
            get => WidgetValue.Value;
            set => WidgetValue.Value = value;
        }

        private readonly Utils.CompositeDisposable _disposables = new Utils.CompositeDisposable();

        public readonly Core.BindableValue<Core.AWidget> WidgetValue = new Core.BindableValue<Core.AWidget>(default);

        private readonly ALGraphics.Paint _paint = new ALGraphics.Paint();

        public MagentaWidgetView(ViewFactory factory) : base(factory.Context)
        {
            _factory = factory;
            LayoutParameters = new FrameLayout.LayoutParams(0, 0);
            WidgetValue.Changed += OnWidgetChanged;
        }

        private void OnWidgetChanged()
        {
            // Previous subscriptions are released so that an unbound widget no longer affects this
            // view.
            _disposables.Clear();

            var widget = WidgetValue.Value;
            if (widget == null)
                return;

            widget.BasicSubscriptions(this, _factory, _disposables);
        }

        private ALGraphics.Paint PrepareFillPaint(Core.RgbaColor color)
        {
            _paint.Color = color.ToAndroidColor();
            _paint.SetStyle(ALGraphics.Paint.Style.Fill);
            _paint.TextAlign = ALGraphics.Paint.Align.Left;
            _paint.Flags = 0;
            _paint.AntiAlias = true;
            _paint.FilterBitmap = true;
            _paint.Dither = true;
            return _paint;
        }

        protected override void OnDraw(ALGraphics.Canvas canvas)
        {
            PrepareFillPaint(Core.RgbaColors.Magenta);
            // Width and Height are the view's pixel size, so the fill covers the whole view.
            // _paint is used directly because PrepareFillPaint configures that same object.
            canvas.DrawRect(new Rect(0, 0, Width, Height), _paint);
        }
    }
}
