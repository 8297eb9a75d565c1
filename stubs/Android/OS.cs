// Stand-in for Mono.Android's Android.OS, Android.Media, Android.Provider and Android.Print: they keep what they are given.
using System;
using System.Collections.Generic;

namespace Android.OS
{
    using Android.Content;
    using Android.Runtime;

    public interface IBinder : IJavaObject { }

    public sealed class Bundle : Java.Lang.Object
    {
        private readonly Dictionary<string, string?> _values = new();
        public void PutString(string? key, string? value) => _values[key ?? ""] = value;
        public string? GetString(string? key) => _values.GetValueOrDefault(key ?? "");
    }

    public enum BuildVersionCodes { KitkatWatch = 20, Lollipop = 21, O = 26, UpsideDownCake = 34 }

    public class Build : Java.Lang.Object
    {
        /// <summary>
        /// Fixed here; a device reports its real maker, device and build.
        /// </summary>
        public static string? Manufacturer => "StandIn";
        public static string? Device => "standin";
        public static string? Display => "standin-34";

        public class VERSION : Java.Lang.Object
        {
            /// <summary>
            /// Always 34 here; a device gives the API level it runs.
            /// </summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.UpsideDownCake;
        }
    }

    public sealed class PowerManager : Java.Lang.Object
    {
        internal PowerManager() { }
        public static PowerManager? FromContext(Context context) => (PowerManager?)context.GetSystemService(Context.PowerService);
        /// <summary>
        /// Always true here; Android reports whether the screen is on.
        /// </summary>
        public bool IsInteractive => true;
        public bool IsScreenOn => true;
    }

    public class Vibrator : Java.Lang.Object
    {
        internal Vibrator() { }

        // Stand-in: every vibration asked for, in milliseconds.
        public List<long> Vibrations { get; } = new();

        public void Vibrate(long milliseconds) => Vibrations.Add(milliseconds);
        public void Vibrate(VibrationEffect? vibe) => Vibrations.Add(vibe?.Milliseconds ?? 0);
    }

    public class VibrationEffect : Java.Lang.Object
    {
        public const int DefaultAmplitude = -1;
        private VibrationEffect(long milliseconds) => Milliseconds = milliseconds;
        internal long Milliseconds { get; }
        public static VibrationEffect CreateOneShot(long milliseconds, int amplitude) => new(milliseconds);
    }

    public sealed class Message : Java.Lang.Object
    {
        public Java.Lang.Object? Obj { get; set; }
        /// <summary>
        /// Does nothing here; Android delivers the message to its handler.
        /// </summary>
        public void SendToTarget() { }
    }
}

namespace Android.Media
{
    public class MediaPlayer : Java.Lang.Object
    {
        // Stand-in: the player started last.
        public static MediaPlayer? LastStarted { get; private set; }

        public string? DataSource { get; private set; }
        public bool Looping { get; set; }
        public bool IsPlaying { get; private set; }
        public bool IsReleased { get; private set; }
        public (float Left, float Right) Volume { get; private set; } = (1f, 1f);

        public void Reset() => (DataSource, IsPlaying) = (null, false);
        public void SetDataSource(string path) => DataSource = path;
        public void Prepare() { if (DataSource == null) throw new Java.Lang.IllegalStateException("no data source"); }
        public void Stop() => IsPlaying = false;
        public void Release() => (IsPlaying, IsReleased) = (false, true);
        public void SetVolume(float leftVolume, float rightVolume) => Volume = (leftVolume, rightVolume);

        public void Start()
        {
            IsPlaying = true;
            LastStarted = this;
        }
    }
}

namespace Android.Provider
{
    public class Settings : Java.Lang.Object
    {
        public const string ActionApplicationDetailsSettings = "android.settings.APPLICATION_DETAILS_SETTINGS";
    }
}

namespace Android.Print
{
    public abstract class PrintDocumentAdapter : Java.Lang.Object { }

    public sealed class PrintJob : Java.Lang.Object { }

    public sealed class PrintAttributes : Java.Lang.Object
    {
        private PrintAttributes() { }

        public sealed class Builder : Java.Lang.Object
        {
            public PrintAttributes Build() => new();
        }
    }

    public sealed class PrintManager : Java.Lang.Object
    {
        internal PrintManager() { }

        // Stand-in: the names of the print jobs asked for.
        public List<string> PrintJobs { get; } = new();

        public PrintJob Print(string printJobName, PrintDocumentAdapter documentAdapter, PrintAttributes? attributes)
        {
            PrintJobs.Add(printJobName);
            return new PrintJob();
        }
    }
}
