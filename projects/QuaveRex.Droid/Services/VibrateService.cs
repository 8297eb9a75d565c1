/*
 * Gives haptic feedback: a light tap through the window's haptic feedback and a 50 ms vibration on
 * success. The implementation is picked by Android version once an activity is available.
 */
using Android.Content;
using Android.OS;

namespace Services;

public class VibrateService : IVibrateService
{
	public VibrateService(AndroidActivityService activityService)
	{
		Init(activityService);
	}

	private async void Init(AndroidActivityService activityService)
	{
		var activity = await activityService.GetActivityAsync();

		// On Android O (API 26) and later the VibrationEffect API is used. Older versions call
		// Vibrate with a duration.
		if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
		{
			_vibrateImpl = new VibrateImpl26(activity);
		}
		else
		{
			_vibrateImpl = new VibrateImpl(activity);
		}
	}

	/// <summary>
	/// Stays null until Init has an activity, and calls made before that do nothing.
	/// </summary>
	private VibrateImpl? _vibrateImpl;
	public void CompleteSuccess()
	{
		_vibrateImpl?.CompleteSuccess();
	}
	public void TapLight()
	{
		_vibrateImpl?.Tap();
	}

	private class VibrateImpl
	{
		protected readonly Vibrator _vibrator;
		protected readonly Android.App.Activity _activity;

		public VibrateImpl(Android.App.Activity activity)
		{
			_activity = activity;
			_vibrator = (Vibrator)activity.GetSystemService(Context.VibratorService)!;
		}

		public virtual void Tap()
		{
			// Both implementations use the decor view's keyboard-tap haptic feedback here rather
			// than the vibrator.
			_activity.Window!.DecorView.PerformHapticFeedback(Android.Views.FeedbackConstants.KeyboardTap);
		}

		public virtual void CompleteSuccess()
		{
			_vibrator.Vibrate(50);
		}
	}

	private class VibrateImpl26 : VibrateImpl
	{
		public VibrateImpl26(Android.App.Activity activity) : base(activity)
		{
		}

		public override void CompleteSuccess()
		{
			// Same 50 ms pulse as the base class, at the device's default amplitude.
			_vibrator.Vibrate(VibrationEffect.CreateOneShot(milliseconds: 50, VibrationEffect.DefaultAmplitude));
		}
	}
}
