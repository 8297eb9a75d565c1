/*
 * Shows a modal Android alert dialog and turns the user's choice into an awaitable Task<bool>.
 * Accept yields true; cancel, back or an outside tap yields false. The dialog is built on the
 * activity held by AndroidActivityService, so one must exist before an alert is shown.
 */
using Android.App;
using Android.Content;
using Android.Widget;
using AndroidX.AppCompat.View;
using Context = Android.Content.Context;

namespace Services;

public class AlertService : IAlertService
{
	private readonly AndroidActivityService _activityService;

	public AlertService(AndroidActivityService activityService)
	{
		_activityService = activityService;
	}

	public async Task DisplayAlert(string title, string message, string cancel)
	{
		await DisplayAlert(title, message, null, cancel);
	}
	
	public Task<bool> DisplayAlert(string title, string message, string accept, string cancel)
	{
		// Every path completes this with TrySetResult, so only the first of a button tap or a
		// cancel counts and any later one is ignored rather than throwing.
		var tcs = new TaskCompletionSource<bool>();

		var builder = new AlertDialog.Builder(new ContextThemeWrapper(_activityService.Activity, Android.Resource.Style.ThemeHoloLight));

		builder.SetCancelable(true);
		builder.SetOnCancelListener(new CancelListener(tcs));

		builder.SetTitle(title);
		builder.SetMessage(message);

		// The three-argument overload passes null here, so its alerts get only the cancel button.
		if (!string.IsNullOrEmpty(accept))
		{
			builder.SetPositiveButton(accept, (s, e) => { tcs.TrySetResult(true); });
		}

		if (!string.IsNullOrEmpty(cancel))
		{
			builder.SetNegativeButton(cancel, (s, e) => { tcs.TrySetResult(false); });
		}

		AlertDialog alert = builder.Show();
		// The views are looked up only after Show, once the dialog has created them.
		if (alert.FindViewById(Android.Resource.Id.Message) is TextView messageText)
			messageText.Gravity = Android.Views.GravityFlags.Center;

		if (alert.FindViewById(Android.Resource.Id.Title) is TextView tv)
		{
			tv.Gravity = Android.Views.GravityFlags.Center;
		}

		alert.Show();
		return tcs.Task;
	}
	
	private class CancelListener : Java.Lang.Object, IDialogInterfaceOnCancelListener
	{
		private readonly TaskCompletionSource<bool> _completion;

		internal CancelListener(TaskCompletionSource<bool> completion)
		{
			_completion = completion;
		}

		public void OnCancel(Android.Content.IDialogInterface dialog)
		{
			_completion.TrySetResult(false);
		}
	}
}
