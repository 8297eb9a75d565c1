/*
 * Starts other apps on the device: an app by its package name, a browser for a URI, or the store
 * page for this app. Failures from opening an app or a browser are logged as warnings and never
 * thrown.
 */
using Android.Content;
using Android.Net;
using Uri = Android.Net.Uri;

namespace Services;

public class ExternalAppService : IExternalAppService
{
	private static readonly Logger Log = ServicesLoggerBuilder.Get();

	private readonly AndroidActivityService _androidActivityService;

	public ExternalAppService(AndroidActivityService androidActivityService)
	{
		_androidActivityService = androidActivityService;
	}

	public void OpenAppById(string platformSpecificAppId)
	{
		try
		{
			var activity = _androidActivityService.Activity;
			var intent = activity.PackageManager
					.GetLaunchIntentForPackage(platformSpecificAppId);
			// The launch intent is null when no package with that name is installed or it has no
			// launcher entry, and then nothing happens.
			if (intent != null)
				activity.StartActivity(intent);
		}
		catch (Exception ex)
		{
			Log.Warn(ex.ToString());
		}
	}

	public void OpenBrowser(string uri)
	{
		try
		{
			// Null strings and strings starting with "data", such as data: URIs, are skipped.
			if (uri == null || uri.StartsWith("data"))
				return;

			var url = Uri.Parse(uri);
			var intent = new Intent(Intent.ActionView, url);

			intent.AddFlags(ActivityFlags.NewTask);
			_androidActivityService.Activity.StartActivity(intent);
		}
		catch (Exception ex)
		{
			Log.Warn(ex.ToString());
		}
	}

	/// <summary>
	/// The iosAppId argument is not used. The page shown is always for this app's own package name.
	/// </summary>
	public void OpenMarket(string iosAppId)
	{
		var context = _androidActivityService.Activity;
		try
		{
			var uri = Uri.Parse("market://details?id=" + context.PackageName);
			var intent = new Intent(Intent.ActionView, uri);
			intent.AddFlags(ActivityFlags.NoHistory | ActivityFlags.NewDocument | ActivityFlags.MultipleTask);
			context.StartActivity(intent);
		}
		catch
		{
			OpenBrowser("http://play.google.com/store/apps/details?id=" + context.PackageName);
		}
	}
}
