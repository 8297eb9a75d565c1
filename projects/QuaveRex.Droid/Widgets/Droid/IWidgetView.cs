/*
 * Contract linking an Android view to the widget it currently displays.
 */
using Android.Content;
using Android.Graphics;
using Android.Views;
using Widgets.Core;

namespace Widgets.Droid;

public interface IWidgetView {
    View AndroidView { get; }
    AWidget? Widget { get; set; }
}
