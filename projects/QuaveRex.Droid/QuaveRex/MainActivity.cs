/*
 * Hosts the MAUI app as its only launcher activity. It forces light mode and portrait orientation,
 * installs the Android unhandled-error service, and starts the bottom-padding fix. It passes each
 * lifecycle, permission, activity-result and new-intent callback to AndroidActivityService.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Microsoft.Maui;
using Services;

namespace QuaveRex;

// Because of ConfigurationChanges, rotation and size or density changes do not recreate the
// activity. SingleTop sends new links to the running instance through OnNewIntent.
[Activity(
    Theme = "@style/Maui.SplashTheme", 
    MainLauncher = true, 
    Name = "com.misalio.misalio.MainActivity",
    ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize | ConfigChanges.Density, 
    WindowSoftInputMode = Android.Views.SoftInput.AdjustResize,
    LaunchMode = LaunchMode.SingleTop)]

[IntentFilter(
    new[] { Android.Content.Intent.ActionView },
    Label = "MisaLio App",
    Categories = new[] { Android.Content.Intent.CategoryDefault, Android.Content.Intent.CategoryBrowsable },
    DataSchemes = new[] { "misalioapp", "misalio-app" },
    AutoVerify = true)]

[IntentFilter(
    new[] { Android.Content.Intent.ActionView },
    Label = "MisaLio App",
    Categories = new[] { Android.Content.Intent.CategoryDefault, Android.Content.Intent.CategoryBrowsable },
    DataSchemes = new[] { "https", "http" },
    DataHost = "misalio.com",
    DataPathPrefix = "/open_mobile_store",
    AutoVerify = true)]

[IntentFilter(
    new[] { Android.Content.Intent.ActionView },
    Label = "MisaLio App",
    Categories = new[] { Android.Content.Intent.CategoryDefault, Android.Content.Intent.CategoryBrowsable },
    DataSchemes = new[] { "https", "http" },
    DataHost = "bririmex.com",
    DataPathPrefix = "/open_mobile_store",
    AutoVerify = true)]

[IntentFilter(
    new[] { Android.Content.Intent.ActionView },
    Label = "Misalio App",
    Categories = new[] { Android.Content.Intent.CategoryDefault, Android.Content.Intent.CategoryBrowsable },
    DataSchemes = new[] { "https" },
    DataHost = "misalio.onelink.me",
    DataPathPrefix = "/ONELINK_TEMPLATE_ID",
    AutoVerify = true)]

public class MainActivity : MauiAppCompatActivity
{
    protected override void OnCreate(Bundle? savedInstanceState)
    {
        // Night mode is set before base.OnCreate so that AppCompat applies the light theme when
        // the activity is first built.
        ForceLightTheme();

        base.OnCreate(savedInstanceState);
        
        // The service receives the activity only after base.OnCreate, once the MAUI setup has run.
        AndroidActivityService.Instance.OnCreate(this, savedInstanceState);

        // Assigning the window triggers the first padding calculation and subscribes the handler
        // to layout changes.
        FixPaddingAndroidFeature.Instance.Window = this.Window;
        RequestedOrientation = ScreenOrientation.Portrait;
        UnhandledService.Install(new AndroidUnhandledService());

        try
        {
            // Any failure here is written to the console and does not stop the activity from
            // starting.
            Window.DecorView.SetBackgroundColor(Android.Graphics.Color.White);
        }
        catch (Exception e)
        {
            Console.WriteLine(e);
        }
    }

    /// <summary>
    /// Forces the app to use light theme and sets DefaultNightMode to MODE_NIGHT_NO
    /// </summary>
    private static void ForceLightTheme()
    {
        try
        {
            AndroidX.AppCompat.App.AppCompatDelegate.DefaultNightMode = AndroidX.AppCompat.App.AppCompatDelegate.ModeNightNo;
        }
        catch (Exception e)
        {
            Console.WriteLine(e);
        }
    }

    protected override void OnPause()
    {
        base.OnPause();
        AndroidActivityService.Instance.OnPause(this);
    }

    protected override void OnResume()
    {
        base.OnResume();
        AndroidActivityService.Instance.OnResume(this);
    }

    public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
    {
        // The service sees the permission results before the base class handles them.
        AndroidActivityService.Instance.OnRequestPermissionsResult(this, requestCode, permissions, grantResults);
        base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
    }

    protected override void OnActivityResult(int requestCode, Result resultCode, Intent? data)
    {
        AndroidActivityService.Instance.OnActivityResult(this, requestCode, resultCode, data);
        base.OnActivityResult(requestCode, resultCode, data);
    }

    protected override void OnNewIntent(Intent? intent)
    {
        // Because of SingleTop, a link opened while the activity is running arrives here instead
        // of starting a new activity.
        AndroidActivityService.Instance.OnNewIntent(this, intent);
        base.OnNewIntent(intent);
    }
}
