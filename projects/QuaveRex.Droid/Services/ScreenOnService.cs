/*
 * Exposes screen-on state and the window's keep-screen-on flag. The screen receiver is created
 * from the application context, but registration and the flag both wait until
 * AndroidActivityService supplies an activity. Subscribers to Changed attach directly to the
 * receiver's event.
 */
using Android.Content;
using Android.OS;
using Android.Views;

namespace Services;

public class ScreenOnService : IScreenOnService
{
	private readonly AndroidActivityService _activityService;

	public bool IsScreenOn => _screenReceiver.WasScreenOn;
	public event Action? Changed
	{
		add => _screenReceiver.WasScreenOnChanged += value;
		remove => _screenReceiver.WasScreenOnChanged -= value;
	}

	public ScreenOnService(AndroidActivityService activityService)
	{
		_activityService = activityService;

		RegisterReceiver();
	}

	/// <summary>
	/// Field initializers run before the constructor body, so the receiver exists by the time
	/// RegisterReceiver is called.
	/// </summary>
	private readonly ScreenBroadcastReceiver _screenReceiver = new ScreenBroadcastReceiver(Android.App.Application.Context);

	bool? _keepScreenOn;
	private async void RegisterReceiver()
	{
		var activity = await _activityService.GetActivityAsync()!;

		// Still null means KeepScreenOn was not set before the activity arrived, so the window's
		// current flag is read. Otherwise the earlier requested value is applied now.
		if (_keepScreenOn == null)
		{
			_keepScreenOn = (activity.Window!.Attributes!.Flags & WindowManagerFlags.KeepScreenOn) != 0;
		}
		else
		{
			ApplyKeepScreenOn();
		}

		var filter = new IntentFilter(Intent.ActionScreenOn);
		filter.AddAction(Intent.ActionScreenOff);

		Android.App.Application.Context.RegisterReceiver(_screenReceiver, filter);
	}

	public bool KeepScreenOn
	{
		get
		{
			if (this._keepScreenOn == null)
			{
				return false;
			}

			return (bool)_keepScreenOn;
		}
		set
		{
			this._keepScreenOn = value;
			ApplyKeepScreenOn();
		}
	}

	private void ApplyKeepScreenOn()
	{
		try
		{
			var activity = _activityService.Activity;
			// Without an activity the value is only stored, and RegisterReceiver applies it once
			// the activity is available.
			if (activity == null)
				return;
			if (_keepScreenOn.Value)
				activity.Window!.AddFlags(WindowManagerFlags.KeepScreenOn);
			else
				activity.Window!.ClearFlags(WindowManagerFlags.KeepScreenOn);
		}
		catch (Exception)
		{
		}
	}

}
