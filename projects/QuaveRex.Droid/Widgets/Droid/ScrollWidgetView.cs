/*
 * Presents a scroll widget as an Android ScrollView that holds one FrameLayout wrapper for the
 * content view. Binding renews subscriptions, replaces the content child when ContentValue
 * changes, and applies the widget's ScrollYValue to the view. User scrolling flows back into
 * ScrollYValue, converted from pixels. The _scrollYUpdateBlocked flag stops the view's own
 * programmatic scroll from writing back.
 */
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Widgets.DroidLib;
using Core = Widgets.Core;

namespace Widgets.Droid
{
    class ScrollWidgetView : ScrollView, IWidgetView
    {
        private readonly ViewFactory _factory;
        private readonly FrameLayout _contentWrapperView;
        private bool _scrollYUpdateBlocked;

        public Android.Views.View AndroidView => this;

        public Core.AWidget Widget
        {
            get => WidgetValue.Value;
            set => WidgetValue.Value = (Core.ScrollWidget)value;
        }

        private readonly Utils.CompositeDisposable _disposables = new Utils.CompositeDisposable();

        public readonly Core.BindableValue<Core.ScrollWidget> WidgetValue = new Core.BindableValue<Core.ScrollWidget>(default);

        public ScrollWidgetView(ViewFactory factory) : base(factory.Context)
        {
            _factory = factory;
            LayoutParameters = new FrameLayout.LayoutParams(0, 0);

            _contentWrapperView = new FrameLayout(factory.Context);
            // Matching the parent's width and wrapping the content's height lets the content grow
            // taller than the view, which the ScrollView then scrolls.
            _contentWrapperView.LayoutParameters = new FrameLayout.LayoutParams(FrameLayout.LayoutParams.MatchParent, FrameLayout.LayoutParams.WrapContent);
            // ScrollView takes a single direct child, so content views go inside this wrapper.
            AddView(_contentWrapperView);

            WidgetValue.Changed += OnWidgetChanged;
        }

        private void OnWidgetChanged()
        {
            _disposables.Clear();
            _contentWrapperView.ReturnViewChildren(_factory);

            var widget = WidgetValue.Value;
            if (widget == null)
                return;

            widget.BasicSubscriptions(this, _factory, _disposables);
            widget.ContentValue.Subscribe(OnWidgetContentChanged, _disposables);

            try
            {
                // The flag is raised before ScrollY is set, so OnScrollChanged does not write the
                // same value back into the widget, and finally clears the flag even if setting
                // fails. A ScrollYValue of 40.7 at density 2 gives ScrollY 81, truncated.
                _scrollYUpdateBlocked = true;
                ScrollY = (int)(widget.ScrollYValue.Value * _factory.Density);
            }
            finally
            {
                _scrollYUpdateBlocked = false;
            }
        }

        private void OnWidgetContentChanged()
        {
            _contentWrapperView.ReturnViewChildren(_factory);

            var widget = WidgetValue.Value;
            if (widget == null || widget.Content == null)
                return;

            var child = _factory.GetView(widget.Content);
            _contentWrapperView.AddView(child.AndroidView);
        }

        protected override void OnScrollChanged(int l, int t, int oldl, int oldt)
        {
            base.OnScrollChanged(l, t, oldl, oldt);
            if (_scrollYUpdateBlocked)
                return;

            var widget = WidgetValue.Value;
            if (widget == null)
                return;

            // t is the new vertical offset in pixels; 300 at density 2 stores 150.
            widget.ScrollYValue.Value = t / _factory.Density;
        }
    }
}
