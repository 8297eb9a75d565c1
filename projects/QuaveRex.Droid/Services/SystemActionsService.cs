/*
 * Performs system-level actions through the current activity: leaving the app, opening its
 * settings page, and clearing WebView cookies.
 */
using Android.Content;
using Android.OS;
using Android.Webkit;
using Android.Net;
using Uri = Android.Net.Uri;


namespace Services;

public class SystemActionsService : ISystemActionsService
{
	private readonly AndroidActivityService _androidActivityService;

	public SystemActionsService(AndroidActivityService androidActivityService)
	{
		_androidActivityService = androidActivityService;
	}

	public void Quit()
	{
		// http://developer.android.com/guide/practices/design/performance.html#exit
		// http://developer.android.com/guide/topics/fundamentals/fg-lifecycle.html

		var intent = new Intent(Intent.ActionMain);
		// Starting the home screen in a new task and then finishing this activity sends the app to
		// the background. It does not end the process.
		intent.AddCategory(Intent.CategoryHome);
		intent.SetFlags(ActivityFlags.NewTask);
		var activity = _androidActivityService.Activity;
		activity.StartActivity(intent);
		activity.Finish();
	}

	public bool CanOpenSystemSettingsApp()
	{
		return true;
	}

	public void OpenSystemSettingsApp()
	{
		var activity = _androidActivityService.Activity;
		var intent = new Intent(Android.Provider.Settings.ActionApplicationDetailsSettings);
		intent.AddFlags(ActivityFlags.NewTask);
		// A "package:" URI built from this app's package name makes the settings screen open on
		// this app's details page.
		var uri = Uri.FromParts("package", activity.PackageName, null);
		intent.SetData(uri);
		activity.StartActivity(intent);
	}

	public void ClearCookies()
	{
		try
		{
			// Before Lollipop (API 21) cookies are cleared through CookieSyncManager and then
			// synced. Later versions call RemoveAllCookies with no callback and then Flush so the
			// removal is written to storage. Any exception is ignored.
			if (Build.VERSION.SdkInt < BuildVersionCodes.Lollipop)
			{
				var cookieSyncManager = CookieSyncManager.Instance;
				cookieSyncManager.StartSync();
				var cookieManager = CookieManager.Instance;
				cookieManager.RemoveAllCookie();
				cookieManager.RemoveSessionCookie();
				cookieSyncManager.StopSync();
				cookieSyncManager.Sync();
			}
			else
			{
				CookieManager.Instance.RemoveAllCookies(null);
				CookieManager.Instance.Flush();
			}
		}
		catch (Exception)
		{
		}
	}
}
