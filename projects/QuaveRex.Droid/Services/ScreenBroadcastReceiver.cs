/*
 * Tracks whether the screen is on by listening for screen-on and screen-off broadcasts, raising
 * WasScreenOnChanged on each one received.
 */
using Android.Content;
using Android.OS;

namespace Services;

public class ScreenBroadcastReceiver : BroadcastReceiver
{
	public bool WasScreenOn;
	public event Action? WasScreenOnChanged;

	public ScreenBroadcastReceiver(Context context)
	{
		var pm = PowerManager.FromContext(context);
		// The starting value comes from PowerManager: IsInteractive on KitKat Watch (API 20) and
		// later, IsScreenOn before that.
		if (Build.VERSION.SdkInt >= BuildVersionCodes.KitkatWatch)
		{
			WasScreenOn = pm.IsInteractive;
		}
		else
		{
			WasScreenOn = pm.IsScreenOn;
		}
	}

	public override void OnReceive(Context? context, Intent? intent)
	{
		// Any other broadcast action leaves the value unchanged and raises nothing.
		if (intent?.Action == Intent.ActionScreenOff)
		{
			WasScreenOn = false;
			WasScreenOnChanged?.Invoke();
		}
		else if (intent?.Action == Intent.ActionScreenOn)
		{
			WasScreenOn = true;
			WasScreenOnChanged?.Invoke();
		}
	}
}
