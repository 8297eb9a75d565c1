/*
 * Signs a user in to Google on Android and turns the result into a GoogleHelperUserProfile. SignIn
 * builds a GoogleApiClient on first use and keeps one pending completion shared by concurrent
 * callers; it tries a silent sign-in first and otherwise starts the sign-in activity, whose result
 * comes back through an action registered with the activity service. Both paths store the
 * GoogleSignInResult in a field and complete the pending task, and GetProfile reads that field.
 */
using Android.App;
using Android.Content;
using Android.Gms.Auth.Api;
using Android.Gms.Auth.Api.SignIn;
using Android.Gms.Common.Apis;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Services.Utils;

namespace Services
{
    public class GoogleHelperService : IGoogleHelperService
    {
        private readonly AndroidActivityService _activityService;
        
        private GoogleApiClient _client;
        /// <summary>
        /// Request code handed out by the activity service when the result action is registered.
        /// </summary>
        private readonly int REQUEST_CODE_SIGN_IN;

        private Activity Activity => _activityService.Activity;

        /// <summary>
        /// Guards creation of the client and of the pending completion.
        /// </summary>
        private readonly object _locker = new object();
        /// <summary>
        /// Latest sign-in result; null after the user cancels the sign-in screen.
        /// </summary>
        private GoogleSignInResult _googleSignInResult;
        /// <summary>
        /// Pending sign-in shared by every caller while an attempt is in flight; null between
        /// attempts.
        /// </summary>
        private TaskCompletionSource<object> _signInCompletion;

        public GoogleHelperService(AndroidActivityService activityService)
        {
            _activityService = activityService;
            REQUEST_CODE_SIGN_IN = activityService.RegisterActionForResult(OnSignInActionForResult);
        }

        public async Task<object> SignIn()
        {
            TaskCompletionSource<object> activeCompletion = null;
            lock (_locker)
            {
                if (_client == null)
                {
                    var gso = new GoogleSignInOptions.Builder()
                        .RequestProfile()
                        .RequestId()
                        .RequestEmail()
                        .Build();
                    _client = new GoogleApiClient.Builder(Activity)
                        .AddApi(Auth.GOOGLE_SIGN_IN_API, gso)
                        .Build();
                }

                // The first caller creates the completion and goes on to start sign-in, while
                // later callers keep a reference to wait on it.
                if (_signInCompletion == null)
                    _signInCompletion = new TaskCompletionSource<object>();
                else
                {
                    activeCompletion = _signInCompletion;
                }
            }

            if (activeCompletion != null)
            {
                // Joined callers get the first caller's outcome, cancellation included.
                return await activeCompletion.Task;
            }

            try
            {
                // When the silent attempt has already finished, its result is stored at once;
                // otherwise the interactive sign-in activity is started and the completion waits
                // for its result.
                var opr = Auth.GoogleSignInApi.SilentSignIn(_client);
                if (opr.IsDone)
                {
                    _googleSignInResult = opr.Get() as GoogleSignInResult;
                    _signInCompletion.TrySetResult(null);
                }
                else
                {
                    var signInIntent = Auth.GoogleSignInApi.GetSignInIntent(_client);
                    Activity.StartActivityForResult(signInIntent, REQUEST_CODE_SIGN_IN);
                }

                return await _signInCompletion.Task;
            }
            finally
            {
                // Cancelling is a no-op when the task already completed; clearing the field lets
                // the next SignIn start a fresh attempt.
                lock (_locker)
                {
                    _signInCompletion?.TrySetCanceled();
                    _signInCompletion = null;
                }
            }
        }
        
        /// <summary>
        /// Ok stores the parsed result and Canceled stores null, both completing normally, while
        /// any other code cancels the task so the awaiting SignIn throws TaskCanceledException.
        /// </summary>
        private void OnSignInActionForResult(Result resultCode, Intent data)
        {
            if (resultCode == Result.Ok)
            {
                _googleSignInResult = Auth.GoogleSignInApi.GetSignInResultFromIntent(data);
                _signInCompletion.TrySetResult(null);
            }
            else if (resultCode == Result.Canceled)
            {
                _googleSignInResult = null;
                _signInCompletion.TrySetResult(null);
            }
            else
            {
                _signInCompletion.TrySetCanceled();
            }
        }

        /// <summary>
        /// Signs in only when there is no client or it is not connected; a non-null value from
        /// SignIn becomes an exception with a readable message.
        /// </summary>
        public async Task<GoogleHelperUserProfile> GetProfile()
        {
            if (_client == null || !_client.IsConnected)
            {
                var error = await SignIn();
                if (error != null)
                    throw new Exception(ExtractGoogleMessage(error));
            }

            // A null result, as after a cancelled sign-in screen, gives a null profile rather than
            // an error.
            if (_googleSignInResult == null)
                return null;
            if (!_googleSignInResult.IsSuccess)
                throw new Exception(_googleSignInResult.Status.StatusMessage);

            // A null account leaves every field of the profile null.
            var account = _googleSignInResult.SignInAccount;
            return new GoogleHelperUserProfile
            {
                GoogleId = account?.Id,
                Email = account?.Email,
                FirstName = account?.GivenName,
                LastName = account?.FamilyName,
            };
        }
        
        /// <summary>
        /// Collects the message of each known status name that appears in the text as
        /// "statusCode=NAME," and joins them with newlines; e.g. text containing
        /// "statusCode=NETWORK_ERROR," yields "A network error occurred."
        /// </summary>
        private string ExtractGoogleMessage(object error)
        {
            var status = (error ?? "").ToString();
            var errorNames = messages.Keys.Where(it => status.Contains($"statusCode={it},")).Select(it => messages[it]);
            return errorNames.JoinStrings("\n");
        }
        
        
        /// <summary>
        /// Status names looked for inside the error text and used as the keys of messages.
        /// </summary>
        private const string API_UNAVAILABLE = "API_UNAVAILABLE";
        private const string CANCELED = "CANCELED";
        private const string DEVELOPER_ERROR = "DEVELOPER_ERROR";
        private const string DRIVE_EXTERNAL_STORAGE_REQUIRED = "DRIVE_EXTERNAL_STORAGE_REQUIRED";
        private const string INTERNAL_ERROR = "INTERNAL_ERROR";
        private const string INTERRUPTED = "INTERRUPTED";
        private const string INVALID_ACCOUNT = "INVALID_ACCOUNT";
        private const string LICENSE_CHECK_FAILED = "LICENSE_CHECK_FAILED";
        private const string NETWORK_ERROR = "NETWORK_ERROR";
        private const string RESOLUTION_REQUIRED = "RESOLUTION_REQUIRED";
        private const string RESTRICTED_PROFILE = "RESTRICTED_PROFILE";
        private const string SERVICE_DISABLED = "SERVICE_DISABLED";
        private const string SERVICE_INVALID = "SERVICE_INVALID";
        private const string SERVICE_MISSING = "SERVICE_MISSING";
        private const string SERVICE_MISSING_PERMISSION = "SERVICE_MISSING_PERMISSION";
        private const string SERVICE_UPDATING = "SERVICE_UPDATING";
        private const string SERVICE_VERSION_UPDATE_REQUIRED = "SERVICE_VERSION_UPDATE_REQUIRED";
        private const string SIGN_IN_FAILED = "SIGN_IN_FAILED";
        private const string SIGN_IN_REQUIRED = "SIGN_IN_REQUIRED";
        private const string SUCCESS = "SUCCESS";
        private const string TIMEOUT = "TIMEOUT";

        /// <summary>
        /// Text for each status name; SIGN_IN_FAILED and SIGN_IN_REQUIRED share the same message.
        /// </summary>
        private static readonly Dictionary<string, string> messages = new Dictionary<string, string>
        {
            { API_UNAVAILABLE, "One of the API components you attempted to connect to is not available."},
            { CANCELED, "The connection was canceled."},
            { DEVELOPER_ERROR, "The application is misconfigured."},
            { DRIVE_EXTERNAL_STORAGE_REQUIRED, "This constant was deprecated. External storage is no longer required."},
            { INTERNAL_ERROR, "An internal error occurred."},
            { INTERRUPTED, "An interrupt occurred while waiting for the connection complete." },
            { INVALID_ACCOUNT, "The client attempted to connect to the service with an invalid account name specified." },
            { LICENSE_CHECK_FAILED, "The application is not licensed to the user." },
            { NETWORK_ERROR, "A network error occurred." },
            { RESOLUTION_REQUIRED, "Completing the connection requires some form of resolution." },
            { RESTRICTED_PROFILE, "The current user profile is restricted and cannot use authenticated features." },
            { SERVICE_DISABLED, "The installed version of Google Play services has been disabled on this device." },
            { SERVICE_INVALID, "The version of the Google Play services installed on this device is not authentic." },
            { SERVICE_MISSING, "Google Play services is missing on this device." },
            { SERVICE_MISSING_PERMISSION, "Google Play service doesn't have one or more required permissions." },
            { SERVICE_UPDATING, "Google Play service is currently being updated on this device." },
            { SERVICE_VERSION_UPDATE_REQUIRED, "The installed version of Google Play services is out of date." },
            { SIGN_IN_FAILED, "The client attempted to connect to the service but the user is not signed in." },
            { SIGN_IN_REQUIRED, "The client attempted to connect to the service but the user is not signed in." },
            { SUCCESS, "The connection was successful." },
            { TIMEOUT, "The timeout was exceeded while waiting for the connection to complete." },
        };
    }
}
