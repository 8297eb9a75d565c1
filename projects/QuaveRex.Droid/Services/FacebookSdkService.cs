/*
 * Signs a user in with the Facebook Android SDK and builds a FacebookUserProfile. Login waits for
 * an activity, logs out any current session, forwards the activity's results to LoginManager while
 * awaiting a callback proxy, then asks the Graph API for the user's fields and falls back to the
 * SDK's current Profile when the id or a name is missing. Failures go through OnError, which
 * throws in dev builds and otherwise logs, after which Login returns null.
 */
using System;
using System.Runtime.Versioning;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Com.Facebook;
using Com.Facebook.Login;
using Org.Json;

namespace Services
{
    [SupportedOSPlatform("android")]
    public class FacebookSdkService : IFacebookSdkService
    {
        private static readonly Logger Log = TorlaToLoggerBuilder.Get();
        
        private readonly AndroidActivityService _androidActivityService;
        private readonly bool _isDevBuild;

        /// <summary>
        /// isDevBuild decides whether OnError throws or only logs.
        /// </summary>
        public FacebookSdkService(AndroidActivityService androidActivityService, bool isDevBuild)
        {
            _androidActivityService = androidActivityService;
            _isDevBuild = isDevBuild;
        }
        
        public async Task<FacebookUserProfile> Login()
        {
            var activity = await _androidActivityService.GetActivityAsync();
            await Logout();
            var facebookCallbackProxy = new FacebookCallbackProxy();
            // Forwards every activity result to LoginManager, ignoring the request code, so the
            // SDK can finish the login and report to the proxy.
            void OnActivityResultDelegate(int requestCode, Result resultCode, Intent data) => LoginManager.Instance.OnActivityResult((int)resultCode, data, facebookCallbackProxy);
            Java.Lang.Object loginObj;
            try
            {
                // The handler is attached before LogIn starts so the login screen's result is not
                // missed, and the finally block detaches it on every path.
                _androidActivityService.ActivityResultEvent += OnActivityResultDelegate;
                var loginConfiguration = new LoginConfiguration(new [] { "email" });
                LoginManager.Instance.LogIn(activity, loginConfiguration);
                // A cancelled login makes this await throw TaskCanceledException, which the catch
                // turns into an OnError call and a null result.
                loginObj = await facebookCallbackProxy.Task;
            }
            catch (Exception e)
            {
                OnError("Login:" + e);
                return null;
            }
            finally{
                _androidActivityService.ActivityResultEvent -= OnActivityResultDelegate;
            }
            // Any result other than a LoginResult, null included, ends the login through OnError.
            if (!(loginObj is LoginResult loginResult))
            {
                OnError($"loginObj is not LoginResult | {loginObj}");
                return null;
            }
            var appId = loginResult.AccessToken.ApplicationId;
            var token = loginResult.AccessToken.Token;
            var authenticationToken = loginResult.AuthenticationToken;

            var bundle = new Bundle();
            bundle.PutString("fields", "id,name,link,email,picture,first_name,last_name");
            var graphRequestCallback = new GraphRequestCallbackProxy();
            var requestMe = GraphRequest.NewMeRequest(loginResult.AccessToken, graphRequestCallback);
            requestMe.Parameters = bundle;
            // ExecuteAndWait blocks, so it runs on the thread pool; the fields are then read from
            // the response the callback proxy stored.
            var response = await System.Threading.Tasks.Task.Run(requestMe.ExecuteAndWait);
            Log.Info(response.RawResponse);
            
            var json = graphRequestCallback.Response?.JSONObject;
            // OptString returns the null fallback when a key is absent, and the null-conditional
            // chain yields null when there is no response.
            var id = json?.OptString("id", null);
            var email = json?.OptString("email", null);
            var firstName = json?.OptString("first_name", null);
            var lastName = json?.OptString("last_name", null);

            // Email may stay null; only a missing id or name triggers the Profile fallback, which
            // fills just the fields still null.
            if (id == null || firstName == null || lastName == null)
            {
                // Up to five profile fetches 400 ms apart, about 1.6 s of waiting at most.
                var profile = await GetProfileAsync(5, 400);
                if (profile != null)
                {
                    Log.Info($"profile:{profile.Id}, {profile.FirstName}, {profile.LastName}");
                    id ??= profile.Id;
                    firstName ??= profile.FirstName;
                    lastName ??= profile.LastName;
                }
                else
                {
                    OnError($"Profile.CurrentProfile is null");
                    return null;
                }
            }

            return new FacebookUserProfile(id, appId, token, email, firstName, lastName);
        }

        /// <summary>
        /// Calls LogOut up to twice, stopping as soon as a fetched profile is null; errors are
        /// logged, never thrown.
        /// </summary>
        public async Task Logout()
        {
            try
            {
                for (int i = 0; i < 2; i++)
                {
                    LoginManager.Instance.LogOut();
                    var profile = await GetProfileAsync();
                    if (profile == null)
                    {
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                Log.Error(e);
            }
        }

        /// <summary>
        /// Each miss decrements retries before the check, so 5 gives five fetches and four delays,
        /// and 1 or less gives a single fetch.
        /// </summary>
        private async Task<Profile> GetProfileAsync(int retries, int delay)
        {
            while (true)
            {
                var profile = await GetProfileAsync();
                if (profile != null)
                    return profile;
                retries--;
                if (retries <= 0)
                    return null;
                await System.Threading.Tasks.Task.Delay(delay);
            }
        }
        
        /// <summary>
        /// The fetch runs on the thread pool and CurrentProfile is read afterwards, giving null
        /// when the SDK holds no profile.
        /// </summary>
        private async Task<Profile> GetProfileAsync()
        {
            await System.Threading.Tasks.Task.Run(Profile.FetchProfileForCurrentAccessToken);
            return Profile.CurrentProfile;
        }

        private void OnError(string error)
        {
            if (_isDevBuild)
                throw new Exception(error);
            Log.Error(error);
        }

        /// <summary>
        /// True when any one of the listed packages has a launch intent.
        /// </summary>
        public bool IsAppInstalled()
        {
            var list = new [] { "com.facebook.katana", "com.facebook.orca", "com.example.facebook", "com.facebook.android" };
            foreach (var item in list)
            {
                if (IsPackageInstalled(item))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// A package without a launch intent counts as not installed; errors, such as a null
        /// Activity, are logged and give false.
        /// </summary>
        public bool IsPackageInstalled(string packageName)
        {
            try
            {
                var launchIntent = _androidActivityService.Activity.PackageManager.GetLaunchIntentForPackage(packageName);
                if (launchIntent != null)
                    return true;
            }
            catch (Exception e)
            {
                Log.Warn(e);
            }
            return false;
        }
        
        private class GraphRequestCallbackProxy : Java.Lang.Object, GraphRequest.IGraphJSONObjectCallback
        {
            public JSONObject Object { get; private set; }
            
            public GraphResponse Response { get; private set; }
            
            public void OnCompleted(JSONObject obj, GraphResponse response)
            {
                Object = obj;
                Response = response;
            }
        }
        
        /// <summary>
        /// Turns the SDK's success, cancel and error callbacks into one task; the Try methods let
        /// only the first outcome count.
        /// </summary>
        private class FacebookCallbackProxy : Java.Lang.Object, IFacebookCallback
        {
            public Task<Java.Lang.Object> Task => _tcs.Task;

            private readonly TaskCompletionSource<Java.Lang.Object> _tcs = new TaskCompletionSource<Java.Lang.Object>();
            
            public void OnCancel()
            {
                _tcs.TrySetCanceled();
            }

            public void OnError(FacebookException error)
            {
                _tcs.TrySetException(error);
            }

            public async void OnSuccess(Java.Lang.Object result)
            {
                _tcs.TrySetResult(result);
            }
        }
    }
}
