// Stand-in for the Xamarin.Facebook bindings (Com.Facebook, Com.Facebook.Login) and Org.Json: login answers "cancelled" unless a test sets an account.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace Com.Facebook
{
    using Android.OS;
    using Android.Runtime;
    using Com.Facebook.Login;
    using Org.Json;

    public class FacebookException : Java.Lang.RuntimeException
    {
        public FacebookException(string? message) : base(message) { }
    }

    public interface IFacebookCallback : IJavaObject
    {
        void OnCancel();
        void OnError(FacebookException error);
        void OnSuccess(Java.Lang.Object result);
    }

    public sealed class AccessToken(string accessToken, string applicationId, string userId) : Java.Lang.Object
    {
        public string Token { get; } = accessToken;
        public string ApplicationId { get; } = applicationId;
        public string UserId { get; } = userId;
        public static AccessToken? CurrentAccessToken { get; internal set; }
    }

    public sealed class AuthenticationToken : Java.Lang.Object { }

    public sealed class Profile(string? id, string? firstName, string? middleName, string? lastName, string? name, Android.Net.Uri? linkUri) : Java.Lang.Object
    {
        public string? Id { get; } = id;
        public string? FirstName { get; } = firstName;
        public string? MiddleName { get; } = middleName;
        public string? LastName { get; } = lastName;
        public string? Name { get; } = name;
        public Android.Net.Uri? LinkUri { get; } = linkUri;
        public static Profile? CurrentProfile { get; internal set; }

        // The profile of the account the current access token belongs to, or none.
        public static void FetchProfileForCurrentAccessToken() => CurrentProfile = LoginManager.CurrentAccount()?.ToProfile();
    }

    public class GraphResponse : Java.Lang.Object
    {
        internal GraphResponse(string rawResponse, JSONObject? json) => (RawResponse, JSONObject) = (rawResponse, json);
        public string? RawResponse { get; }
        public JSONObject? JSONObject { get; }
    }

    public class GraphRequest : Java.Lang.Object
    {
        private readonly AccessToken? _token;
        private readonly IGraphJSONObjectCallback? _callback;

        private GraphRequest(AccessToken? token, IGraphJSONObjectCallback? callback) => (_token, _callback) = (token, callback);

        public Bundle? Parameters { get; set; }

        public static GraphRequest NewMeRequest(AccessToken? accessToken, IGraphJSONObjectCallback? callback) => new(accessToken, callback);

        // Answers /me with the asked "fields" (default id,name) of the signed-in account, calling the callback first.
        public GraphResponse ExecuteAndWait()
        {
            var response = new GraphResponse("{\"error\":{\"message\":\"An active access token must be used.\",\"code\":2500}}", null);
            if (_token != null && _token == AccessToken.CurrentAccessToken && LoginManager.CurrentAccount() is { } a)
            {
                var all = new Dictionary<string, string?>
                {
                    ["id"] = a.UserId, ["name"] = a.ToProfile().Name, ["email"] = a.Email, ["first_name"] = a.FirstName, ["last_name"] = a.LastName,
                };
                var json = new JsonObject();
                foreach (var f in (Parameters?.GetString("fields") ?? "id,name").Split(',').Select(f => f.Trim()))
                    if (all.GetValueOrDefault(f) is { } v)
                        json[f] = v;
                response = new GraphResponse(json.ToJsonString(), new JSONObject(json.ToJsonString()));
            }
            _callback?.OnCompleted(response.JSONObject, response);
            return response;
        }

        public interface IGraphJSONObjectCallback : IJavaObject
        {
            void OnCompleted(JSONObject? obj, GraphResponse? response);
        }
    }
}

namespace Com.Facebook.Login
{
    using Android.App;
    using Android.Content;

    public class LoginConfiguration(ICollection<string>? permissions) : Java.Lang.Object
    {
        public IReadOnlyList<string> Permissions { get; } = permissions?.ToArray() ?? Array.Empty<string>();
    }

    public class LoginResult(AccessToken accessToken, AuthenticationToken? authenticationToken) : Java.Lang.Object
    {
        public AccessToken AccessToken { get; } = accessToken;
        public AuthenticationToken? AuthenticationToken { get; } = authenticationToken;
    }

    public class LoginManager : Java.Lang.Object
    {
        private LoginManager() { }

        public static LoginManager Instance { get; } = new();

        // Stand-in: the account the Facebook login answers with; null means the user cancels.
        public static Account? SignedInAccount { get; set; }

        internal static Account? CurrentAccount()
            => SignedInAccount is { } a && AccessToken.CurrentAccessToken?.UserId == a.UserId ? a : null;

        // Starts the Facebook login activity (request code 64206); its result, cancelled or the signed-in account,
        // comes back at once to the activity's OnActivityResult.
        public void LogIn(Activity activity, LoginConfiguration loginConfig)
            => activity.StartActivityForResult(new Intent("com.facebook.FacebookActivity")
            {
                PlatformAnswer = () => SignedInAccount is { } a ? (Result.Ok, new Intent { Payload = a }) : (Result.Canceled, null),
            }, 64206);

        public bool OnActivityResult(int resultCode, Intent? data, IFacebookCallback? callback)
        {
            if (resultCode == (int)Result.Ok && data?.Payload is Account a)
            {
                AccessToken.CurrentAccessToken = new AccessToken(a.Token, a.ApplicationId, a.UserId);
                Profile.CurrentProfile = a.ToProfile();
                callback?.OnSuccess(new LoginResult(AccessToken.CurrentAccessToken, null));
            }
            else if (resultCode == (int)Result.Canceled)
                callback?.OnCancel();
            else
                callback?.OnError(new FacebookException("Login failed"));
            return true;
        }

        public void LogOut() => (AccessToken.CurrentAccessToken, Profile.CurrentProfile) = (null, null);

        public sealed record Account(string UserId, string? Email, string? FirstName, string? LastName,
            string Token = "EAAB-standin-token", string ApplicationId = "standin-app-id")
        {
            internal Profile ToProfile() => new(UserId, FirstName, null, LastName, $"{FirstName} {LastName}".Trim(), null);
        }
    }
}

namespace Org.Json
{
    public class JSONObject : Java.Lang.Object
    {
        private readonly JsonObject _node;

        /// <summary>
        /// Org.Json throws JSONException for text that is not an object; this stub throws
        /// Java.Lang.Exception instead.
        /// </summary>
        public JSONObject(string json) => _node = JsonNode.Parse(json) as JsonObject ?? throw new Java.Lang.Exception("Value is not a JSONObject");

        public string? OptString(string name, string? fallback)
            => _node[name] is JsonValue v ? (v.TryGetValue<string>(out var s) ? s : v.ToJsonString()) : fallback;

        public override string ToString() => _node.ToJsonString();
    }
}
