using Misalio.Storyboards;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Services;
using Widgets;
using Widgets.Camera;
using static Misalio.Storyboards.MainStoryboard2;

namespace Misalio.Storyboards;

/// <summary>
/// Builds the first page and the main storyboard from the services container, then starts the
/// storyboard.
/// </summary>
public class MainStoryboardRunner
{
  private static readonly Logger _log = CalroVioLoggerBuilder.Get();

  /** Build UI and run storyboard

  It's important the following method occurs on the Main thread, before starting the storyboard */
  public static async void Run(TorlaToContainer services, Action<Page> setMainPage, Func<Task>? initAsync = null)
  {
    // Note: It seems to be necessary to set the MainPage and give it something to display,
    // even if it's a blank page, in order to guarantee its initialization by the system. In theory the system will do that
    // anyway when we return from this method, but if our first pathway isn't actually a new page (e.g. if we've returned
    // to the Home page) then the app will crash without this.
    setMainPage(new ContentPage() { Content = new Label(), BackgroundColor = new Color(0x52, 0xBE, 0xFF) });

    _storyboard = new(
      services.CameraPermission,
      services.Alert,
      services.PlatformInfo,
      services.SystemActions,
      services.GoogleHelper,
      services.AppleSignIn,
      services.PushNotifications,
      services.Analytics,
      services.ExternalApp,
      services.Config,
      services.Cart,
      services.BookInfo,
      services,
      setMainPage);

    if (initAsync != null)
    {
      // The storyboard starts only after this task finishes. A null task is skipped.
      var initTask = initAsync();
      if (initTask != null) await initTask;
    }
    
    StartAsync(services);
  }
  static MainStoryboard2 _storyboard;

  static async void StartAsync(TorlaToContainer services)
  {
    var cts = new CancellationTokenSource();
    try
    {
      services.BookInfo.Start(cts.Token);

      // RunFromStart enters the first node before it first awaits, so a current state exists
      // before the subscription can deliver a notification. The subscription lasts only while the
      // storyboard runs.
      var run = _storyboard.RunFromStart(CancellationToken.None);
      using (services.PushNotifications.ObserveNotification(true).Subscribe(_storyboard.OnNotification))
        await run;
    }
    catch (Exception ex)
    {
      _log.Error(ex);
    }
    finally
    {
      // Cancels the token given to BookInfo.Start once the storyboard ends or throws.
      cts.Cancel();
      cts.Dispose();
    }
  }
}
