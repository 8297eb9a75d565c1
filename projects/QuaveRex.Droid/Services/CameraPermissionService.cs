/*
 * Tracks the camera permission as an observable state. The constructor claims a request code and
 * hooks the activity service's permission-result and resume events. RequestAccess asks the system,
 * and the answer comes back through OnRequestPermissionsResult as Granted or Denied. On each
 * resume, a permission found granted moves the state to Granted, though a resume never sets
 * Denied.
 */
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Android.App;
using Android.Content.PM;

namespace Services;

public class CameraPermissionService : ICameraPermissionService
{
	private readonly AndroidActivityService _activityService;
	private readonly int _requestCode;
	private readonly BehaviorSubject<PermissionState> _permissionState = new BehaviorSubject<PermissionState>(PermissionState.NotRequested);

	public CameraPermissionService(AndroidActivityService activityService)
	{
		_activityService = activityService;
		// Its own code tells this service's results apart from other permission requests made
		// through the same activity service.
		_requestCode = activityService.GetNextRequestCode();
		activityService.RequestPermissionsResultEvent += OnRequestPermissionsResult;
		activityService.ResumedChanged += OnResumedChanged;
	}

	public PermissionState PermissionState => _permissionState.Value;

	public IObservable<PermissionState> ObservePermissionState()
	{
		// Subscribers get the current state at once and then only real changes.
		return _permissionState.DistinctUntilChanged();
	}

	public Task RequestAccess()
	{
		_activityService.RequestPermissions(new[] { Android.Manifest.Permission.Camera }, _requestCode);
		return Task.CompletedTask;
	}

	private void OnRequestPermissionsResult(Activity activity, int requestCode, string[] permissions, Permission[] grantResults)
	{
		// Only the first result is read, as one permission is asked for; an empty result array
		// counts as Denied.
		if (requestCode == _requestCode)
			_permissionState.OnNext(grantResults.Length > 0 && grantResults[0] == Permission.Granted ? PermissionState.Granted : PermissionState.Denied);
	}

	// Granted in the system settings while the app was away.
	private void OnResumedChanged()
	{
		if (_activityService.Resumed && _activityService.Activity?.CheckSelfPermission(Android.Manifest.Permission.Camera) == Permission.Granted)
			_permissionState.OnNext(PermissionState.Granted);
	}
}
