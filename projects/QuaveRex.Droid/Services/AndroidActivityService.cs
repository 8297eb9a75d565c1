/*
 * Tracks the app's single current activity and relays its lifecycle callbacks (create,
 * resume/pause, activity results, permission results, new intents) as events. GetActivityAsync
 * lets other services wait until OnCreate has supplied an activity. Activity results are also
 * routed to callbacks registered under request codes handed out by a lock-guarded counter.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Intent = Android.Content.Intent;
using Result = Android.App.Result;

namespace Services;

public class AndroidActivityService : IAppLifecycleService
{
	public static readonly AndroidActivityService Instance = new AndroidActivityService();

	private AndroidActivityService()
	{
	}

	private Activity? _activity;
	public Activity? Activity => _activity;

	public async Task<Activity?> GetActivityAsync()
	{
		if (_activity != null)
			return _activity;

		// If no activity is stored yet, this waits for the next ActivityChanged raised by
		// OnCreate, then unsubscribes.
		var tcs = new TaskCompletionSource<Activity?>();

		void Handler()
		{
			var currentActivity = _activity; // local copy for thread safety
			if (currentActivity != null)
				tcs.SetResult(currentActivity);
		}

		ActivityChanged += Handler;

		var result = await tcs.Task;

		ActivityChanged -= Handler;

		return result;
	}

	public event Action? ActivityChanged;
	public event Action<int, Result, Intent?>? ActivityResultEvent;
	public event Action<Activity, bool>? ActivityResumePauseChanged;

	public event Action<Activity, int, string[], Permission[]>? RequestPermissionsResultEvent;
	public event Action<Activity, Intent>? OnNewIntentEvent;

	public void OnCreate(Activity activity, Bundle? bundle)
	{
		_activity = activity;
		ActivityChanged?.Invoke();
	}

	public void OnActivityResult(Activity activity, int requestCode, Result resultCode, Intent? data)
	{
		ActivityResultEvent?.Invoke(requestCode, resultCode, data);
		// The public event fires first, then any callback registered for this request code.
		RaiseActivityResult(requestCode, resultCode, data);
	}

	public void OnRequestPermissionsResult(Activity activity, int requestCode, string[] permissions, Permission[] grantResults)
	{
		_blockPauseResume = false;
		RequestPermissionsResultEvent?.Invoke(activity, requestCode, permissions, grantResults);
	}
	private bool RaiseActivityResult(int requestCode, Result resultCode, Intent? data)
	{
		Action<Result, Intent>? action = null;
		// The lookup holds the lock, but the callback runs after it is released. Exceptions from
		// the callback are ignored and the method returns false whatever happens.
		lock (_onActivityResultActions)
		{
			if (_onActivityResultActions.ContainsKey(requestCode))
				action = _onActivityResultActions[requestCode];
		}

		try
		{
			action?.Invoke(resultCode, data);
		}
		catch
		{
		}
		return false;
	}


	/// <summary>
	/// Request codes start here and grow by one per call: the first is 8000, the next 8001.
	/// Registered callbacks stay until UnregisterActionForResult removes them.
	/// </summary>
	private int _index = 8000;
	private readonly Dictionary<int, Action<Result, Intent?>> _onActivityResultActions = [];
	public int RegisterActionForResult(Action<Result, Intent?> action)
	{
		lock (_onActivityResultActions)
		{
			var requestCode = GetNextRequestCode();
			_onActivityResultActions[requestCode] = action;
			return requestCode;
		}
	}

	public int GetNextRequestCode()
	{
		lock (_onActivityResultActions)
		{
			var requestCode = _index;
			_index++;
			return requestCode;
		}
	}

	public void UnregisterActionForResult(int requestCode)
	{
		lock (_onActivityResultActions)
		{
			_onActivityResultActions.Remove(requestCode);
		}
	}

	public void OnNewIntent(Activity activity, Intent intent)
	{
		OnNewIntentEvent?.Invoke(activity, intent);
	}


	/// <summary>
	/// Set by RequestPermissions and cleared by OnRequestPermissionsResult. While set, OnResume and
	/// OnPause return early, so the permission dialog does not change Resumed.
	/// </summary>
	private bool _blockPauseResume;
	private bool _resumed;
	public bool Resumed
	{
		get
		{
			return _resumed;
		}
		set
		{
			// ResumedChanged is raised only when the value actually changes. Repeated resumes
			// raise it once.
			if (_resumed != value)
			{
				_resumed = value;

				Console.WriteLine($"Resumed:{Resumed}");

				ResumedChanged?.Invoke();
			}
		}
	}
	public event Action? ResumedChanged;

	public void OnResume(Activity activity)
	{
		if (_blockPauseResume)
			return;

		Resumed = true;
		ActivityResumePauseChanged?.Invoke(activity, true);
	}

	public void OnPause(Activity activity)
	{
		if (_blockPauseResume)
			return;

		Resumed = false;
		ActivityResumePauseChanged?.Invoke(activity, false);
	}


	public async void RequestPermissions(string[] permissions, int requestCode)
	{
		// Waits for an activity first, so a call made before OnCreate is deferred rather than
		// dropped.
		var activity = await GetActivityAsync();

		_blockPauseResume = true;

		activity!.RequestPermissions(permissions, requestCode);
	}
}
