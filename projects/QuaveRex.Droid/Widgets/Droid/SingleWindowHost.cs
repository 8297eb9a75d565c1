/*
 * Shows one root widget at a time as the activity's content and forwards the Back key to it.
 * ShowWindow swaps in the new root's view and releases the previous one. OnKeyDown needs
 * ShowWindow to have run first.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Core = Widgets.Core;

namespace Widgets.Droid
{
    public class SingleWindowHost : Core.ISingleWindowHost
    {
        private readonly Activity _activity;
        private readonly ViewFactory _viewFactory;
        private RootWidgetView? _documentView;

        public SingleWindowHost(Activity activity, ViewFactory viewFactory)
        {
            _activity = activity;
            _viewFactory = viewFactory;
            // ScrollBarSize is static, so this affects every ScrollWidget, not only those under
            // this host.
            Core.ScrollWidget.ScrollBarSize = 0;
        }

        public void ShowWindow(Core.RootWidget content)
        {
            var view = _viewFactory.GetView(content);

            if (_documentView != null)
            {
                // The new root takes the old root's size, so it can lay out before its own
                // OnSizeChanged arrives.
                view.Widget.Size = _documentView.Widget.Size;
            }

            _activity.SetContentView(view.AndroidView);

            if (_documentView != null)
            {
                // Clearing Widget unbinds the old view before it goes back to the factory.
                _documentView.Widget = null;
                _viewFactory.ReturnView(_documentView);
            }

            _documentView = view;
        }

        public bool OnKeyDown(Keycode keyCode, KeyEvent e, out bool result)
        {
            if (e.KeyCode == Keycode.Back)
            {
                // Back fires CloseCallback, then reaches each gesture, and is reported as handled
                // through both result and the return value.
                _documentView!.Widget.CloseCallback.Fire();
                foreach (var gesture in _documentView.Widget.Gestures)
                    gesture.OnEvent(Core.PhoneKeyPressed.Back);
                result = true;
                return true;
            }

            result = false;
            return false;
        }
    }
}
