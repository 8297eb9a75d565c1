// Stand-in for the Google Play Services bindings (Android.Gms.*): sign-in answers "cancelled" unless a test sets GoogleSignIn.SignedInAccount.
using System.Runtime.CompilerServices;

namespace Android.Gms.Common.Apis
{
    using Android.Content;
    using Android.Runtime;

    public class Api : Java.Lang.Object
    {
        internal Api() { }
        public interface IApiOptions : IJavaObject { }
        public interface IApiOptionsHasOptions : IApiOptions { }
    }

    public abstract class GoogleApiClient : Java.Lang.Object
    {
        /// <summary>
        /// Always false here, since no client ever connects; with Play Services the value follows
        /// the client's actual connection.
        /// </summary>
        public bool IsConnected => false;

        private sealed class Client : GoogleApiClient { }

        public class Builder : Java.Lang.Object
        {
            public Builder(Context context) { }
            public Builder AddApi(Api api, Api.IApiOptionsHasOptions options) => this;
            public GoogleApiClient Build() => new Client();
        }
    }

    public abstract class OptionalPendingResult : Java.Lang.Object
    {
        public abstract bool IsDone { get; }
        public abstract Java.Lang.Object Get();
    }

    public class Statuses(int statusCode, string? statusMessage) : Java.Lang.Object
    {
        public int StatusCode { get; } = statusCode;
        public string? StatusMessage { get; } = statusMessage;
        public bool IsSuccess => StatusCode <= 0;
    }
}

namespace Android.Gms.Auth.Api
{
    using Android.Gms.Auth.Api.SignIn;

    public sealed class Auth : Java.Lang.Object
    {
        private Auth() { }
        public static Common.Apis.Api GOOGLE_SIGN_IN_API { get; } = new();
        public static IGoogleSignInApi GoogleSignInApi { get; } = new GoogleSignInApiImpl();
    }
}

namespace Android.Gms.Auth.Api.SignIn
{
    using Android.App;
    using Android.Content;
    using Android.Gms.Common.Apis;
    using Android.Runtime;

    public interface IGoogleSignInApi : IJavaObject
    {
        Intent GetSignInIntent(GoogleApiClient client);
        GoogleSignInResult? GetSignInResultFromIntent(Intent data);
        OptionalPendingResult SilentSignIn(GoogleApiClient client);
    }

    public class GoogleSignInOptions : Java.Lang.Object, Common.Apis.Api.IApiOptionsHasOptions
    {
        private GoogleSignInOptions() { }

        public class Builder : Java.Lang.Object
        {
            public Builder RequestProfile() => this;
            public Builder RequestId() => this;
            public Builder RequestEmail() => this;
            /// <summary>
            /// The options record none of the requested fields here; Play Services builds them with
            /// the profile, ID and email scopes asked for.
            /// </summary>
            public GoogleSignInOptions Build() => new();
        }
    }

    public class GoogleSignInAccount(string? id, string? email, string? givenName, string? familyName) : Java.Lang.Object
    {
        public string? Id { get; } = id;
        public string? Email { get; } = email;
        public string? GivenName { get; } = givenName;
        public string? FamilyName { get; } = familyName;
    }

    public class GoogleSignInResult : Java.Lang.Object
    {
        internal GoogleSignInResult(GoogleSignInAccount? account, Statuses status) => (SignInAccount, Status) = (account, status);
        public GoogleSignInAccount? SignInAccount { get; }
        public Statuses Status { get; }
        public bool IsSuccess => Status.IsSuccess;
    }

    public sealed class GoogleSignIn : Java.Lang.Object
    {
        private GoogleSignIn() { }

        // Stand-in: the account the Google sign-in screen answers with; null means the user cancels.
        public static GoogleSignInAccount? SignedInAccount { get; set; }
    }

    // Silent sign-in is never done at once; the sign-in activity answers at once: Ok with the account, or Canceled.
    internal sealed class GoogleSignInApiImpl : Java.Lang.Object, IGoogleSignInApi
    {
        public Intent GetSignInIntent(GoogleApiClient client) => new("com.google.android.gms.auth.GOOGLE_SIGN_IN")
        {
            PlatformAnswer = () => GoogleSignIn.SignedInAccount is { } a ? (Result.Ok, new Intent { Payload = a }) : (Result.Canceled, null),
        };

        /// <summary>
        /// Any intent without an account counts as cancelled, status 12501, whereas Play Services
        /// reports the actual failure code.
        /// </summary>
        public GoogleSignInResult? GetSignInResultFromIntent(Intent data) => data.Payload is GoogleSignInAccount account
            ? new GoogleSignInResult(account, new Statuses(0, "SUCCESS"))
            : new GoogleSignInResult(null, new Statuses(12501, "SIGN_IN_CANCELLED"));

        public OptionalPendingResult SilentSignIn(GoogleApiClient client) => new Pending();

        private sealed class Pending : OptionalPendingResult
        {
            public override bool IsDone => false;
            public override Java.Lang.Object Get() => throw new Java.Lang.IllegalStateException("Result is not ready");
        }
    }
}

namespace Android.Gms.Tasks
{
    public abstract class Task : Java.Lang.Object
    {
        internal abstract System.Threading.Tasks.Task<Java.Lang.Object> Inner { get; }
        public bool IsComplete => Inner.IsCompleted;
        /// <summary>
        /// Reads Inner.Result, which waits for the inner task; the Play Services Task throws
        /// IllegalStateException instead when it is not yet complete.
        /// </summary>
        public Java.Lang.Object? Result => Inner.Result;
    }

    internal sealed class CompletedTask(Java.Lang.Object? result) : Task
    {
        internal override System.Threading.Tasks.Task<Java.Lang.Object> Inner { get; } = System.Threading.Tasks.Task.FromResult(result!);
    }
}

namespace Android.Gms.Extensions
{
    public static class TasksExtensions
    {
        public static TaskAwaiter<Java.Lang.Object> GetAwaiter(this Android.Gms.Tasks.Task task) => task.Inner.GetAwaiter();
    }
}
