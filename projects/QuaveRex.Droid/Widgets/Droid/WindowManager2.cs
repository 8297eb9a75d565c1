/*
 * Hosts one window at a time. Views are built from widgets through a view factory on a context
 * whose font scale is fixed at 1. Each new view goes to a start callback, and the previously shown
 * view is then closed and returned to the factory.
 */
using Android.Content;
using Android.Content.Res;
using Android.Views;
using Widgets.Core;

namespace Widgets.Droid;

public class WindowManager2 : ISingleWindowHost {
    public WindowManager2(Context context, Action<View> startActivity) {
        var configuration = context.Resources!.Configuration!;
        // Fixing the font scale at 1 stops the system text-size setting from resizing widget text
        // in views built from this context.
        configuration.FontScale = 1.0f;
        _context = context.CreateConfigurationContext(configuration)!;
        _startActivity = startActivity;
        _viewFactory = new(_context);

        ScrollWidget.ScrollBarSize = 0;
    }

    readonly Context _context;
    public ViewFactory ViewFactory => _viewFactory;

    public Context ConfiguredContext => _context;

    readonly Action<View> _startActivity;
    readonly ViewFactory _viewFactory;

    RootWidgetView? _documentView;

    public void ShowWindow(RootWidget content) {
        var newView = _viewFactory.GetView(content);
        // The new window is marked open and launched before the old one is torn down.
        newView.Widget.IsClosedValue.Value = false;
        _startActivity(newView);

        if (_documentView is not null) {
            if (_documentView.Widget != null) {
                _documentView.Widget.IsClosedValue.Value = true;
            }
            // Clearing the widget before ReturnView keeps the returned view from holding on to the
            // closed widget.
            _documentView.Widget = null;

            if (_documentView.Parent is ViewGroup parentView) {
                parentView.RemoveView(_documentView);
            }
            _viewFactory.ReturnView(_documentView);
        }

        _documentView = newView;
    }
}
