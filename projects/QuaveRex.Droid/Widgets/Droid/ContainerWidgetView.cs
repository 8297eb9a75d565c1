/*
 * Hosts a container widget as an Android FrameLayout and turns touch input into the widget's
 * gesture events. Binding a widget through WidgetValue detaches old child views and renews the
 * widget's basic subscriptions. It also keeps the children in step with the widget's WidgetsValue
 * through SyncChildren. OnTouchEvent converts pixel coordinates to density-independent units
 * before passing each event to every gesture.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Core = Widgets.Core;

namespace Widgets.Droid
{
    partial class ContainerWidgetView : FrameLayout, IWidgetView
    {
        private readonly ViewFactory _factory;

        public Android.Views.View AndroidView => this;

        public Core.AWidget Widget
        {
            get => WidgetValue.Value;
            // Throws InvalidCastException for any non-null widget that is not a ContainerWidget.
            set => WidgetValue.Value = (Core.ContainerWidget)value;
        }

        private readonly Utils.CompositeDisposable _disposables = new Utils.CompositeDisposable();

        public readonly Core.BindableValue<Core.ContainerWidget> WidgetValue = new Core.BindableValue<Core.ContainerWidget>(default);

        private readonly List<Core.WheelGesture> _wheelGestures = new List<Core.WheelGesture>();
        private readonly List<Core.MouseMoveGesture> _mouseMoveGestures = new List<Core.MouseMoveGesture>();

        public ContainerWidgetView(ViewFactory factory) : base(factory.Context)
        {
            _factory = factory;
            LayoutParameters = new FrameLayout.LayoutParams(0, 0);
            WidgetValue.Changed += OnWidgetChanged;
        }

        private void OnWidgetChanged()
        {
            _disposables.Clear();
            // The previous widget's child views are handed back through ReturnViewChildren before
            // the new widget's children are added.
            this.ReturnViewChildren(_factory);

            var widget = WidgetValue.Value;
            if (widget == null)
                return;

            widget.BasicSubscriptions(this, _factory, _disposables);

            widget.WidgetsValue.Subscribe(SyncChildren, _disposables);
            // SyncChildren is also called directly, so the children match the current list and not
            // only later changes.
            SyncChildren();
        }

        public override bool OnTouchEvent(MotionEvent? e)
        {
            var widget = WidgetValue.Value;
            // Touches are handled here only when the widget has gestures; otherwise the
            // FrameLayout's default handling applies.
            if (widget != null && widget.Gestures.Count != 0)
            {
                // Every event carries -1 as its pointer id, so individual pointers are not told
                // apart.
                var pointerId = -1;

                // Converts the pixel position to density-independent units; x of 300 at density 2
                // gives 150.
                var x = e!.GetX() / _factory.Density;
                var y = e!.GetY() / _factory.Density;
                switch (e!.Action)
                {
                    case MotionEventActions.Down:
                        var ed = new Core.FingerDownEvent(x, y, pointerId);
                        foreach (var gesture in widget.Gestures)
                            gesture.OnEvent(ed);
                        break;
                    case MotionEventActions.Move:
                        var em = new Core.FingerMoveEvent(x, y, pointerId);
                        foreach (var gesture in widget.Gestures)
                            gesture.OnEvent(em);
                        break;
                    case MotionEventActions.Up:
                        var eu = new Core.FingerUpEvent(x, y, pointerId);
                        foreach (var gesture in widget.Gestures)
                            gesture.OnEvent(eu);
                        break;
                    case MotionEventActions.Cancel:
                        var ec = new Core.FingerCancelEvent(x, y, pointerId);
                        foreach (var gesture in widget.Gestures)
                            gesture.OnEvent(ec);
                        break;
                }
                
                // Returning true consumes the event, even for actions not listed in the switch, so
                // the gestures keep receiving the rest of the touch sequence.
                return true;
            }

            return base.OnTouchEvent(e);
        }
    }
}
