using Microsoft.Maui.Handlers;
using Widgets.Browser.Droid;
using Widgets.Droid;

namespace Widgets.Maui.Controls
{
	/// <summary>
	/// Android side of WidgetsHostControl: its Root drawn by the widgets' Android views.
	/// </summary>
	public class WidgetsHostControlHandler : ViewHandler<WidgetsHostControl, RootWidgetView>
	{
		protected override RootWidgetView CreatePlatformView()
		{
			var viewFactory = new ViewFactory(Context);
			BrowserWidgetModule.Register(viewFactory);
			CameraScannerWidgetModule.Register(viewFactory);
			return viewFactory.GetView(VirtualView!.Root);
		}
	}
}
