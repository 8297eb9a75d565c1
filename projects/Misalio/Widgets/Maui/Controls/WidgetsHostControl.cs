using Microsoft.Maui.Controls;
using Widgets.Core;

namespace Widgets.Maui.Controls
{
	/// <summary>
	/// MAUI-контрол, который показывает виджет. Платформа рисует его Root.
	/// </summary>
	public class WidgetsHostControl : View
	{
		/// <summary>
		/// Created with the control and never replaced. Content reads and writes Root.Content.
		/// </summary>
		public readonly RootWidget Root = new RootWidget();

		public AWidget Content
		{
			get => Root.Content;
			set => Root.Content = value;
		}
	}
}
