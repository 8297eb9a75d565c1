// Stand-in for Mono.Android's Android.App: activities, application, services, dialogs; the platform answers in-process.
using System;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Android.App;

public enum Result { Canceled = 0, Ok = -1, FirstUser = 1 }

public class Activity : ContextThemeWrapper
{
    public Activity() => Window = new Window(this);

    public Window? Window { get; }
    public Intent? Intent { get; set; }
    public ScreenOrientation RequestedOrientation { get; set; } = ScreenOrientation.Unspecified;
    public bool IsFinishing { get; private set; }

    public void SetContentView(View? view) => Window!.SetContentView(view);
    /// <summary>
    /// Android runs the action at once only when it is called on the UI thread, and otherwise posts
    /// it to that thread's queue; this stub never posts.
    /// </summary>
    public void RunOnUiThread(Action action) => action(); // at once, on the caller's thread
    /// <summary>
    /// This stub only sets the flag. Android also goes on to pause, stop and destroy the activity,
    /// which here happens only when a host calls Instrumentation.
    /// </summary>
    public virtual void Finish() => IsFinishing = true;

    // Keeps the intent. The platform answers its own intents (Google / Facebook sign-in) at once;
    // any other result comes when the host calls DispatchActivityResult.
    public virtual void StartActivityForResult(Intent? intent, int requestCode)
    {
        StartedIntents.Add(intent!);
        if (intent?.PlatformAnswer is { } answer)
        {
            var (result, data) = answer();
            OnActivityResult(requestCode, result, data);
        }
    }

    // Stand-in: the result of an activity started for a result reaches OnActivityResult.
    public void DispatchActivityResult(int requestCode, Result resultCode, Intent? data) => OnActivityResult(requestCode, resultCode, data);

    // Answered at once from PackageManager.GrantedPermissions.
    public void RequestPermissions(string[] permissions, int requestCode)
        => OnRequestPermissionsResult(requestCode, permissions, permissions.Select(CheckSelfPermission).ToArray());

    // The decor view's tree (its focused view) first, then OnKeyDown.
    public virtual bool DispatchKeyEvent(KeyEvent? e)
        => e != null && (Window!.DecorView.DispatchKeyEvent(e) || e.Action == KeyEventActions.Down && OnKeyDown(e.KeyCode, e));

    public virtual bool OnKeyDown([GeneratedEnum] Keycode keyCode, KeyEvent? e)
    {
        // This stub handles Back on key down. Android's Activity starts tracking Back on key down
        // and calls OnBackPressed on the matching key up.
        if (keyCode == Keycode.Back)
            OnBackPressed();
        return keyCode == Keycode.Back;
    }

    public virtual void OnBackPressed() => Finish();

    protected virtual void OnCreate(Bundle? savedInstanceState) { }
    protected virtual void OnStart() { }
    protected virtual void OnResume() { }
    protected virtual void OnPause() { }
    protected virtual void OnStop() { }
    protected virtual void OnDestroy() { }
    protected virtual void OnNewIntent(Intent? intent) { }
    protected virtual void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent? data) { }
    public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults) { }

    internal void PerformCreate(Bundle? bundle) => OnCreate(bundle);
    internal void PerformStart() => OnStart();
    internal void PerformResume() => OnResume();
    internal void PerformPause() => OnPause();
    internal void PerformStop() => OnStop();
    internal void PerformDestroy() => OnDestroy();
    internal void PerformNewIntent(Intent? intent) => OnNewIntent(Intent = intent);
}

// What a host calls to take the application and an activity through their lifecycle, as Android does.
public class Instrumentation : Java.Lang.Object
{
    public virtual void CallApplicationOnCreate(Application app) => app.OnCreate();
    public virtual void CallActivityOnCreate(Activity activity, Bundle? icicle) => activity.PerformCreate(icicle);
    public virtual void CallActivityOnStart(Activity activity) => activity.PerformStart();
    public virtual void CallActivityOnResume(Activity activity) => activity.PerformResume();
    public virtual void CallActivityOnPause(Activity activity) => activity.PerformPause();
    public virtual void CallActivityOnStop(Activity activity) => activity.PerformStop();
    public virtual void CallActivityOnDestroy(Activity activity) => activity.PerformDestroy();
    public virtual void CallActivityOnNewIntent(Activity activity, Intent? intent) => activity.PerformNewIntent(intent);
}

public class Application : ContextWrapper
{
    private static Application? s_current;

    // The last created application is the process's; Context makes a plain one when there is none yet.
    public Application() : base(null) => s_current = this;
    /// <summary>
    /// Both arguments are ignored here. In Mono.Android this constructor wraps an existing Java
    /// object by its handle.
    /// </summary>
    protected Application(IntPtr javaReference, JniHandleOwnership transfer) : this() { }

    public static Context Context => s_current ?? new Application();

    public virtual void OnCreate() { }
}

public abstract class Service() : ContextWrapper(null)
{
    public virtual void OnCreate() { }
}

public class Dialog : Java.Lang.Object, IDialogInterface
{
    private IDialogInterfaceOnCancelListener? _cancelListener;
    private bool _cancelled;
    private protected readonly FrameLayout Content;

    public Dialog(Context context) => Content = new FrameLayout(Context = context);

    public Context Context { get; }
    public bool IsShowing { get; private set; }
    public bool Cancelable { get; private set; } = true;

    public void SetCancelable(bool flag) => Cancelable = flag;
    public void SetOnCancelListener(IDialogInterfaceOnCancelListener? listener) => _cancelListener = listener;
    public View? FindViewById(int id) => Content.FindViewById(id);
    public virtual void Show() => IsShowing = true;
    public virtual void Dismiss() => IsShowing = false;

    public virtual void Cancel()
    {
        if (!_cancelled)
            _cancelListener?.OnCancel(this);
        _cancelled = true;
        Dismiss();
    }
}

// Its title and message are TextViews (ids Android.Resource.Id.Title / Message), its buttons Buttons (GetButton):
// PerformClick on one runs its handler and dismisses the dialog.
public class AlertDialog : Dialog
{
    private readonly Button?[] _buttons = new Button?[3];

    protected internal AlertDialog(Context context) : base(context)
    {
        Content.AddView(new TextView(context) { Id = Android.Resource.Id.Title });
        Content.AddView(new TextView(context) { Id = Android.Resource.Id.Message });
    }

    // Stand-in: the dialog shown last, for a host to read and answer.
    public static AlertDialog? LastShown { get; private set; }

    public void SetTitle(string? title) => ((TextView)FindViewById(Android.Resource.Id.Title)!).Text = title;
    public void SetMessage(string? message) => ((TextView)FindViewById(Android.Resource.Id.Message)!).Text = message;

    // whichButton: DialogButtonType Positive (-1), Negative (-2) or Neutral (-3); null when that button was not set.
    public Button? GetButton(int whichButton) => whichButton is >= -3 and <= -1 ? _buttons[-whichButton - 1] : null;

    public void SetButton(int whichButton, string? text, EventHandler<DialogClickEventArgs>? handler)
    {
        var button = new Button(Context) { Text = text, Id = 0x01020018 - whichButton };
        button.Click += (s, e) =>
        {
            handler?.Invoke(this, new DialogClickEventArgs(whichButton));
            Dismiss();
        };
        Content.RemoveView(_buttons[-whichButton - 1]);
        Content.AddView(_buttons[-whichButton - 1] = button);
    }

    public override void Show()
    {
        base.Show();
        LastShown = this;
    }

    public class Builder(Context context) : Java.Lang.Object
    {
        private readonly AlertDialog _dialog = new(context);

        public Builder SetTitle(string? title) => Do(() => _dialog.SetTitle(title));
        public Builder SetMessage(string? message) => Do(() => _dialog.SetMessage(message));
        public Builder SetCancelable(bool cancelable) => Do(() => _dialog.SetCancelable(cancelable));
        public Builder SetOnCancelListener(IDialogInterfaceOnCancelListener? onCancelListener) => Do(() => _dialog.SetOnCancelListener(onCancelListener));
        public Builder SetPositiveButton(string? text, EventHandler<DialogClickEventArgs>? handler) => Do(() => _dialog.SetButton(-1, text, handler));
        public Builder SetNegativeButton(string? text, EventHandler<DialogClickEventArgs>? handler) => Do(() => _dialog.SetButton(-2, text, handler));
        /// <summary>
        /// Every call gives the one dialog the builder made, which already carries each setting.
        /// Android's Builder.create makes a new dialog from the stored settings on each call.
        /// </summary>
        public AlertDialog Create() => _dialog;

        public AlertDialog Show()
        {
            _dialog.Show();
            return _dialog;
        }

        private Builder Do(Action action)
        {
            action();
            return this;
        }
    }
}

[AttributeUsage(AttributeTargets.Class)]
public sealed class ActivityAttribute : Attribute
{
    public string? Label { get; set; }
    public string? Name { get; set; }
    public string? Theme { get; set; }
    public bool MainLauncher { get; set; }
    public bool Exported { get; set; }
    public ConfigChanges ConfigurationChanges { get; set; }
    public SoftInput WindowSoftInputMode { get; set; }
    public LaunchMode LaunchMode { get; set; }
}

[AttributeUsage(AttributeTargets.Class)]
public sealed class ApplicationAttribute : Attribute
{
    public string? Label { get; set; }
}

[AttributeUsage(AttributeTargets.Class)]
public sealed class ServiceAttribute : Attribute
{
    public bool Exported { get; set; }
}

[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
public sealed class IntentFilterAttribute(string[] actions) : Attribute
{
    public string[] Actions { get; } = actions;
    public string? Label { get; set; }
    public string[]? Categories { get; set; }
    public string[]? DataSchemes { get; set; }
    public string? DataHost { get; set; }
    public string? DataPathPrefix { get; set; }
    public bool AutoVerify { get; set; }
}
