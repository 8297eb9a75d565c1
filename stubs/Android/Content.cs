// Stand-in for Mono.Android's Android.Content: contexts, intents, broadcasts, shared preferences, clipboard, dialog interfaces.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Uri = Android.Net.Uri;

namespace Android.Content;

public abstract class Context : Java.Lang.Object
{
    public const string ClipboardService = "clipboard";
    public const string InputMethodService = "input_method";
    public const string PowerService = "power";
    public const string PrintService = "print";
    public const string VibratorService = "vibrator";

    private static readonly Dictionary<string, Java.Lang.Object> s_services = new();
    private static readonly Dictionary<string, ISharedPreferences> s_preferences = new();
    private static readonly List<(BroadcastReceiver Receiver, IntentFilter? Filter, Context Context)> s_receivers = new();
    private static Java.IO.File? s_cacheDir;

    // Stand-in: every intent given to StartActivity / StartActivityForResult, in order.
    public List<Intent> StartedIntents { get; } = new();

    public virtual Resources? Resources => Res.Resources.System;
    public virtual AssetManager? Assets { get; } = new();
    public virtual PackageManager? PackageManager => PM.PackageManager.Instance;
    public virtual string? PackageName => PM.PackageManager.AppPackageName;

    // A real directory, one per process.
    public virtual Java.IO.File? CacheDir => s_cacheDir ??= new Java.IO.File(System.IO.Directory.CreateDirectory(
        System.IO.Path.Combine(System.IO.Path.GetTempPath(), $"android-standin-{Environment.ProcessId}", "cache")).FullName);

    // One instance per service for the whole process.
    public virtual Java.Lang.Object? GetSystemService(string name)
    {
        lock (s_services)
        {
            if (s_services.TryGetValue(name, out var service))
                return service;
            service = name switch
            {
                ClipboardService => new ClipboardManager(),
                InputMethodService => new Android.Views.InputMethods.InputMethodManager(),
                PowerService => new PowerManager(),
                PrintService => new Android.Print.PrintManager(),
                VibratorService => new Vibrator(),
                _ => null,
            };
            return service == null ? null : s_services[name] = service;
        }
    }

    /// <summary>
    /// Only FontScale is taken from the override here. Android applies every field the override
    /// configuration sets.
    /// </summary>
    public virtual Context? CreateConfigurationContext(Configuration overrideConfiguration)
        => new ContextWrapper(this, new Resources(Resources!.DisplayMetrics!, new Configuration { FontScale = overrideConfiguration.FontScale }));

    // Kept in memory per name for the whole process.
    public virtual ISharedPreferences? GetSharedPreferences(string? name, FileCreationMode mode)
    {
        lock (s_preferences)
            return s_preferences.TryGetValue(name ?? "", out var p) ? p : s_preferences[name ?? ""] = new SharedPreferences();
    }

    /// <summary>
    /// This stub only records the intent and launches nothing, unlike Android, which starts the
    /// matching activity.
    /// </summary>
    public virtual void StartActivity(Intent? intent) => StartedIntents.Add(intent!);

    public virtual Intent? RegisterReceiver(BroadcastReceiver? receiver, IntentFilter? filter)
    {
        lock (s_receivers)
            s_receivers.Add((receiver!, filter, this));
        // This stub always returns null. Android returns the current sticky broadcast matching the
        // filter, if there is one.
        return null;
    }

    // Delivered at once to every registered receiver whose filter has the intent's action.
    public virtual void SendBroadcast(Intent? intent)
    {
        List<(BroadcastReceiver Receiver, IntentFilter? Filter, Context Context)> targets;
        lock (s_receivers)
            targets = s_receivers.Where(r => r.Filter == null || r.Filter.HasAction(intent?.Action)).ToList();
        targets.ForEach(r => r.Receiver.OnReceive(r.Context, intent));
    }

    public virtual Permission CheckSelfPermission(string permission)
        => PM.PackageManager.GrantedPermissions.Contains(permission) ? Permission.Granted : Permission.Denied;
}

public class ContextWrapper(Context? @base) : Context
{
    private readonly Resources? _resources;

    internal ContextWrapper(Context? @base, Resources resources) : this(@base) => _resources = resources;

    public Context? BaseContext { get; } = @base;
    public override Resources? Resources => _resources ?? BaseContext?.Resources ?? base.Resources;
}

public class Intent : Java.Lang.Object
{
    public const string ActionMain = "android.intent.action.MAIN";
    public const string ActionView = "android.intent.action.VIEW";
    public const string ActionScreenOn = "android.intent.action.SCREEN_ON";
    public const string ActionScreenOff = "android.intent.action.SCREEN_OFF";
    public const string CategoryDefault = "android.intent.category.DEFAULT";
    public const string CategoryBrowsable = "android.intent.category.BROWSABLE";
    public const string CategoryHome = "android.intent.category.HOME";

    public Intent() { }
    public Intent(string? action) => Action = action;
    public Intent(string? action, Uri? uri) : this(action) => Data = uri;

    public string? Action { get; set; }
    public Uri? Data { get; set; }
    public string? Package { get; set; }
    public ActivityFlags Flags { get; set; }
    public ICollection<string>? Categories { get; private set; }
    public Bundle? Extras { get; private set; }

    // How the stand-in platform itself answers this intent when it is started for a result; what a result carries.
    internal Func<(Result Result, Intent? Data)>? PlatformAnswer { get; init; }
    internal object? Payload { get; init; }

    public Intent SetData(Uri? data) { Data = data; return this; }
    public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }
    public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
    public Intent AddCategory(string? category) { (Categories ??= new HashSet<string>()).Add(category!); return this; }
    public Intent PutExtra(string? name, string? value) { (Extras ??= new Bundle()).PutString(name, value); return this; }
    public string? GetStringExtra(string? name) => Extras?.GetString(name);
}

public class IntentFilter : Java.Lang.Object
{
    private readonly List<string?> _actions = new();
    public IntentFilter(string? action) => AddAction(action);
    public void AddAction(string? action) => _actions.Add(action);
    public bool HasAction(string? action) => _actions.Contains(action);
}

public abstract class BroadcastReceiver : Java.Lang.Object
{
    public abstract void OnReceive(Context? context, Intent? intent);
}

public enum FileCreationMode { Private = 0 }

[Flags]
public enum ActivityFlags { NewDocument = 0x80000, MultipleTask = 0x8000000, NewTask = 0x10000000, NoHistory = 0x40000000 }

public interface ISharedPreferences : IJavaObject
{
    string? GetString(string? key, string? defValue);
    ISharedPreferencesEditor? Edit();
}

public interface ISharedPreferencesEditor : IJavaObject
{
    ISharedPreferencesEditor? PutString(string? key, string? value);
    ISharedPreferencesEditor? Remove(string? key);
    bool Commit();
}

internal sealed class SharedPreferences : Java.Lang.Object, ISharedPreferences
{
    private readonly Dictionary<string, string> _values = new();

    public string? GetString(string? key, string? defValue)
    {
        lock (_values)
            return _values.GetValueOrDefault(key ?? "", defValue!);
    }

    public ISharedPreferencesEditor? Edit() => new Editor(this);

    // Changes wait for Commit, as on Android.
    private sealed class Editor(SharedPreferences owner) : Java.Lang.Object, ISharedPreferencesEditor
    {
        private readonly List<(string Key, string? Value)> _changes = new();

        public ISharedPreferencesEditor? PutString(string? key, string? value) { _changes.Add((key ?? "", value)); return this; }
        public ISharedPreferencesEditor? Remove(string? key) => PutString(key, null);

        public bool Commit()
        {
            lock (owner._values)
                foreach (var (key, value) in _changes)
                    if (value == null)
                        owner._values.Remove(key);
                    else
                        owner._values[key] = value;
            _changes.Clear();
            // This stub always returns true. Android returns false when the values could not be
            // written to storage.
            return true;
        }
    }
}

public class ClipboardManager : Java.Lang.Object
{
    internal ClipboardManager() { }
    public ClipData? PrimaryClip { get; set; }
}

public class ClipData(string? label, ClipData.Item item) : Java.Lang.Object
{
    public string? Label { get; } = label;
    /// <summary>
    /// Android's ClipData throws IndexOutOfBoundsException for a bad index, not
    /// IndexOutOfRangeException.
    /// </summary>
    public Item? GetItemAt(int index) => index == 0 ? item : throw new IndexOutOfRangeException();
    public static ClipData? NewPlainText(string? label, string? text) => new(label, new Item(text));

    public class Item(string? text) : Java.Lang.Object
    {
        public string? Text { get; } = text;
    }
}

public interface IDialogInterface : IJavaObject
{
    void Cancel();
    void Dismiss();
}

public interface IDialogInterfaceOnCancelListener : IJavaObject
{
    void OnCancel(IDialogInterface? dialog);
}

public enum DialogButtonType { Neutral = -3, Negative = -2, Positive = -1 }

public class DialogClickEventArgs(int which) : EventArgs
{
    public int Which { get; } = which;
}
