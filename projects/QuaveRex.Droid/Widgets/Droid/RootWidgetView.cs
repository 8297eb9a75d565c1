/*
 * Hosts the root widget in a FrameLayout and shows the widget's content as the only child view. It
 * keeps the widget's Size equal to the view's size in density-independent units. Binding
 * subscribes to content changes, and each change replaces the child with a view from the factory.
 * Size updates come at binding time if the view is already laid out, and later from OnSizeChanged.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using ALGraphics = Android.Graphics;
using Core = Widgets.Core;

namespace Widgets.Droid
{    
    /// <summary>
    /// View for the root widget
    /// </summary>
    public class RootWidgetView : FrameLayout
    {
        private readonly ViewFactory _factory;

        public Android.Views.View AndroidView => this;

        public Core.RootWidget Widget
        {
            get => WidgetValue.Value;
            set => WidgetValue.Value = value;
        }

        private readonly Utils.CompositeDisposable _disposables = new Utils.CompositeDisposable();

        public readonly Core.BindableValue<Core.RootWidget> WidgetValue = new Core.BindableValue<Core.RootWidget>(default);

        internal RootWidgetView(ViewFactory factory) : base(factory.Context)
        {
            _factory = factory;
            WidgetValue.Changed += OnWidgetChanged;
        }

        private void OnWidgetChanged()
        {
            _disposables.Clear();
            
            this.ReturnViewChildren(_factory);

            var widget = WidgetValue.Value;
            if (widget == null)
                return;

            int wd = Width, hd = Height;
            // Before the first layout, Width and Height are 0, so the size is left for
            // OnSizeChanged to supply.
            if (wd > 0 && hd > 0)
                widget.Size = (Core.Vector2)(wd / _factory.Density, hd / _factory.Density);

            widget.ContentValue.Changed += OnWidgetContentChanged;
            // The unsubscribe action is stored in _disposables, so rebinding or unbinding detaches
            // this handler from the old widget.
            _disposables.Add(() => widget.ContentValue.Changed -= OnWidgetContentChanged);
            // Called once so that existing content appears without waiting for a change.
            OnWidgetContentChanged();
        }

        private void OnWidgetContentChanged()
        {
            // At most one child is kept: the previous content view is returned before the new one
            // is added.
            this.ReturnViewChildren(_factory);

            var widget = WidgetValue.Value;
            if (widget == null || widget.Content == null)
                return;

            var child = _factory.GetView(widget.Content);
            AddView(child.AndroidView);
        }        

        protected override void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
            base.OnSizeChanged(w, h, oldw, oldh);

            var widget = WidgetValue.Value;
            if (widget == null)
                return;

            // Setting Size is posted so it runs after the current layout pass; for example, 1080
            // px at density 2.625 becomes about 411.4. Exceptions from this update are caught and
            // dropped.
            Post(() =>
            {
                try
                {
                    // Just in case widget have been changed, while operation was executed.
                    if (widget != WidgetValue.Value)
                        return;

                    widget.Size = (Core.Vector2)(w / _factory.Density, h / _factory.Density);
                } catch (System.Exception)
                {
                    
                }
            });
        }
    }
}
