// The phone's part: starts the app (MainApplication, MainActivity) on the Android stand-in, takes them through their
// lifecycle as Android does, and prints each page the storyboard shows, with the texts on the screen, until Ctrl+C.
// The app talks to the server MISALIO_API_URL names.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using CalroVio.Pages;
using QuaveRex;

var app = new MainApplication(IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
var instrumentation = new Instrumentation();
instrumentation.CallApplicationOnCreate(app);
var activity = new MainActivity();
instrumentation.CallActivityOnCreate(activity, null);
instrumentation.CallActivityOnStart(activity);
instrumentation.CallActivityOnResume(activity);

var stop = new TaskCompletionSource();
Console.CancelKeyPress += (s, e) =>
{
    e.Cancel = true;
    stop.TrySetResult();
};

var shown = "";
while (!stop.Task.IsCompleted)
{
    try
    {
        var page = Microsoft.Maui.Controls.Application.Current!.MainPage;
        var screen = (page is WidgetsHostPage { ContentWidget: { } widget } ? widget.GetType().Name : page.GetType().Name)
            + string.Concat(Texts(activity.Window!.DecorView).Select(text => "\n  " + text));
        if (screen != shown)
            Console.WriteLine(shown = screen);
    }
    catch (ArgumentException)
    {
        // The app changed the screen while it was read: read it again.
    }
    await Task.WhenAny(stop.Task, Task.Delay(250));
}

instrumentation.CallActivityOnPause(activity);
instrumentation.CallActivityOnStop(activity);
instrumentation.CallActivityOnDestroy(activity);

// The texts of the views shown on the screen (720 x 1280 pixels), in drawing order; x, y: where the view's parent draws its children.
static IEnumerable<string> Texts(View view, float x = 0, float y = 0)
{
    (x, y) = (x + view.GetX(), y + view.GetY());
    if (view.Visibility != ViewStates.Visible || x >= 720 || y >= 1280 || x + view.Width <= 0 || y + view.Height <= 0)
        return Enumerable.Empty<string>();
    return view switch
    {
        TextView { Text: { Length: > 0 } text } => new[] { text },
        ViewGroup group => Enumerable.Range(0, group.ChildCount).Select(group.GetChildAt).OfType<View>().SelectMany(it => Texts(it, x, y - group.ScrollY)),
        _ => Enumerable.Empty<string>(),
    };
}
