/*
 * Creates and holds the app's shared services. It keeps the platform services passed in and builds
 * the book info service, the settings and the cart on top of them. It also sets two static hooks,
 * so that extension code can reach the cryptography service and the image loader.
 */
using CalroVio.NewPages;
using Misalio.Core.Interfaces;
using Misalio.Core.Services;
using Misalio.Model;
using Services;
using Utils;

namespace Misalio;

public class TorlaToContainer
{
    public readonly IAlertService Alert;
    public readonly IAnalyticsService Analytics;
    public readonly IAppleSignInService AppleSignIn;
    public readonly IAppLifecycleService AppLifecycle;

    public readonly ICameraPermissionService CameraPermission;
    public readonly ICopyPasteService CopyPaste;
    public readonly ICryptographyService Cryptography;

    public readonly IExternalAppService ExternalApp;

    public readonly IFacebookSdkService FacebookSdk;
    public readonly IGoogleHelperService GoogleHelper;
    public readonly IPlatformInfo PlatformInfo;
    public readonly IPushNotifications PushNotifications;
    public readonly IScreenOnService ScreenOn;
    public readonly ISoundService Sound;
    public readonly IStorage Storage;
    public readonly ISystemActionsService SystemActions;
    public readonly IVibrateService Vibrate;
    internal readonly IPermissionService Permission;

    public readonly Cfg Config;
    public readonly ICart Cart;

    public readonly ImageRepository ImageRepository;

    public readonly IBookInfoService BookInfo;



    public TorlaToContainer(
        IAlertService alert,
        IAnalyticsService analytics,
        IAppleSignInService appleSignIn,
        IAppLifecycleService appLifecycle,
        IMisalioApiService misalioApi,
        ICameraPermissionService cameraPermission,
        ICopyPasteService copyPaste,
        ICryptographyService cryptography,
        IExternalAppService externalApp,
        IFacebookSdkService facebookSdk,
        IGoogleHelperService googleHelper,
        IPlatformInfo platformInfo,
        IPushNotifications pushNotifications,
        IScreenOnService screenOn,
        ISoundService sound,
        IStorage storage,
        ISystemActionsService systemActions,
        IVibrateService vibrate,
        ImageRepository imageRepository)
    {
        Alert = alert;
        Analytics = analytics;
        AppleSignIn = appleSignIn;
        AppLifecycle = appLifecycle;
        CameraPermission = cameraPermission;
        CopyPaste = copyPaste;
        Cryptography = cryptography;
        ExternalApp = externalApp;
        FacebookSdk = facebookSdk;
        GoogleHelper = googleHelper;
        PlatformInfo = platformInfo;
        PushNotifications = pushNotifications;
        ScreenOn = screenOn;
        Sound = sound;
        Storage = storage;
        SystemActions = systemActions;
        Vibrate = vibrate;

        // This is a static assignment shared by all code using CryptographyExtension, so a second
        // container would replace the service set by the first.
        CryptographyExtension.Service = cryptography;


        // misalioApi is not kept as a field; it is reached only through BookInfo.
        BookInfo = new BookInfoService(misalioApi, storage);

        // Config must exist before Cart, because the cart is built from it. It wraps the same
        // storage that BookInfo was given.
        Config = new Cfg(storage);
        Cart = new Cart(Config);

        ImageRepository = imageRepository;
        // This is also static, so the repository of the last constructed container supplies the
        // loader for ImageCacheUtils.
        ImageCacheUtils.Loader = imageRepository.LoadImageAsync;
    }
}
