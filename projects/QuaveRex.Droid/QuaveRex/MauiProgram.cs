/*
 * Builds the Android app. It creates one activity service shared by most of the platform services,
 * puts every service into a TorlaToContainer, starts App with that container and the activity
 * lookup, and returns a MAUI app whose only handler registration draws WidgetsHostControl.
 */
using CalroVio.NewPages;
using Microsoft.Maui.Hosting;
using Misalio;
using Misalio.Misalio.Model.Requests;
using Misalio.Resources;
using Services;
using Widgets.Maui.Controls;

namespace QuaveRex;

public static class MauiProgram
{
    public static MauiApp CreateMauiApp()
    {
        // The single instance from AndroidActivityService.Instance is passed to each
        // activity-bound service below and to App, so they all work against the same activity.
        var activityService = AndroidActivityService.Instance;
        var embeddedResourceService = new EmbeddedResourceService(new[] { new AppEmbeddedResourceProfile() });
        // Images are looked up in the assembly that contains MisalioResourceAssemblyType, so that
        // type must stay in the assembly that holds the embedded images.
        var imageRepository = new ImageRepository(new ImageFactoryWrapper(activityService), typeof(MisalioResourceAssemblyType).Assembly);

        // The arguments are positional, so their order must match TorlaToContainer's constructor.
        var container = new TorlaToContainer(
            new AlertService(activityService),
            new CompositeAnalyticsService(),
            new EmptyAppleSignInService(),
            activityService,
            new MisalioApiService(),
            new CameraPermissionService(activityService),
            new CopyPasteService(activityService),
            new CryptographyService(),
            new ExternalAppService(activityService),
            new FacebookSdkService(activityService, false),
            new GoogleHelperService(activityService),
            new MauiAndroidPlatformInfo(new PlatformInfo(activityService)),
            new FirebasePushNotifications(activityService),
            new ScreenOnService(activityService),
            new SoundService(activityService, embeddedResourceService),
            new Storage(),
            new SystemActionsService(activityService),
            new VibrateService(activityService),
            imageRepository);

        // The storyboard starts once MainActivity is created.
        new App(container, activityService.GetActivityAsync);

        // Maps WidgetsHostControl to WidgetsHostControlHandler so the control gets a native view.
        return MauiApp.CreateBuilder()
            .ConfigureMauiHandlers(handlers => handlers.AddHandler<WidgetsHostControl, WidgetsHostControlHandler>())
            .Build();
    }
}
