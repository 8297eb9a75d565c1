// Stand-in for Mono.Android's Android.Content.PM, Android.Content.Res, Android.Util and Android.Net.
using System;
using System.Collections.Generic;

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges { Orientation = 0x80, ScreenLayout = 0x100, ScreenSize = 0x400, SmallestScreenSize = 0x800, Density = 0x1000 }

    public enum LaunchMode { Multiple = 0, SingleTop = 1 }
    public enum ScreenOrientation { Unspecified = -1, Portrait = 1 }
    public enum Permission { Denied = -1, Granted = 0 }

    [Flags]
    public enum PackageInfoFlags { Activities = 1 }

    public class PackageInfo : Java.Lang.Object
    {
        public string? VersionName { get; init; }
    }

    public class PackageManager : Java.Lang.Object
    {
        internal const string AppPackageName = "com.misalio.misalio";
        internal static readonly PackageManager Instance = new();

        internal PackageManager() { }

        // Stand-in: the permissions the user has granted (CheckSelfPermission and RequestPermissions answer from it),
        // the packages installed beside the app (GetLaunchIntentForPackage answers for them), the app's version name.
        public static ISet<string> GrantedPermissions { get; } = new HashSet<string>();
        public static ISet<string> InstalledPackages { get; } = new HashSet<string>();
        public static string AppVersionName { get; set; } = "1.0.0";

        public virtual Intent? GetLaunchIntentForPackage(string packageName)
            => InstalledPackages.Contains(packageName) ? new Intent(Intent.ActionMain) { Package = packageName } : null;

        /// <summary>
        /// An unknown package throws a plain Java.Lang.Exception whose message names
        /// NameNotFoundException, not the PackageManager.NameNotFoundException type Android throws,
        /// so a catch of that type misses it. The flags are ignored.
        /// </summary>
        public virtual PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
            => packageName == AppPackageName ? new PackageInfo { VersionName = AppVersionName } : throw new Java.Lang.Exception("NameNotFoundException: " + packageName);
    }
}

namespace Android.Content.Res
{
    using Android.Util;

    public class Resources(DisplayMetrics metrics, Configuration config) : Java.Lang.Object
    {
        private const int StatusBarHeightId = 0x01050000;

        // The phone: 720 x 1280 px at density 2.0 (360 x 640 dp).
        public static Resources System { get; } = new(new DisplayMetrics(), new Configuration());

        public DisplayMetrics? DisplayMetrics { get; } = metrics;
        public Configuration? Configuration { get; } = config;

        public virtual int GetIdentifier(string name, string? defType, string? defPackage) => name == "status_bar_height" ? StatusBarHeightId : 0;
        public virtual int GetDimensionPixelSize(int id) => id == StatusBarHeightId ? 48 : throw new Java.Lang.RuntimeException($"Resource ID #0x{id:x}");
    }

    public class Configuration : Java.Lang.Object
    {
        public float FontScale { get; set; } = 1f;
    }

    public class AssetManager : Java.Lang.Object { }
}

namespace Android.Util
{
    public class DisplayMetrics : Java.Lang.Object
    {
        public float Density { get; set; } = 2f;
        public int WidthPixels { get; set; } = 720;
        public int HeightPixels { get; set; } = 1280;
    }

    public enum ComplexUnitType { Px = 0, Dip = 1, Sp = 2 }
}

namespace Android.Net
{
    public abstract class Uri : Java.Lang.Object
    {
        public static Uri? Parse(string? uriString) => uriString == null ? null : new StringUri(uriString);
        /// <summary>
        /// The parts are joined as given; Android encodes the scheme-specific part and the
        /// fragment.
        /// </summary>
        public static Uri? FromParts(string? scheme, string? ssp, string? fragment) => new StringUri($"{scheme}:{ssp}" + (fragment == null ? "" : "#" + fragment));

        private sealed class StringUri(string text) : Uri
        {
            public override string ToString() => text;
        }
    }
}
