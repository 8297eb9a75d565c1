/*
 * Reports screen size, safe-area insets and app and device details on Android. From construction
 * it polls about every 17 ms until the activity's content view has a height, then records the
 * screen size in density-independent units and the top inset once, and publishes a change when the
 * insets moved. The other methods read the status bar height and version and device strings on
 * demand, logging errors and returning fallbacks.
 */
using System;
using Android.Views;
using Android.Content.PM;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Runtime.Versioning;
using Android.Graphics;

namespace Services
{
    public class PlatformInfo : IPlatformInfo
    {
        private static readonly Logger Log = TorlaToLoggerBuilder.Get();

        public double SafeAreaInsetsLeft { get; private set; }
        public double SafeAreaInsetsRight { get; private set; }
        public double SafeAreaInsetsTop { get; private set; }
        public double SafeAreaInsetsBottom { get; private set; }

        /// <summary>
        /// The subject replays its latest value and the null seed is filtered out, so subscribers
        /// see nothing until the first change and then the newest state.
        /// </summary>
        public IObservable<IPlatformInfo> Changed => _changed.Where(it => it != null);
        public double ScreenWidth { get; private set; }
        public double ScreenHeight { get; private set; }

        private readonly AndroidActivityService _activityService;

        private readonly BehaviorSubject<IPlatformInfo> _changed = new BehaviorSubject<IPlatformInfo>(null);

        public PlatformInfo(AndroidActivityService activityService)
        {
            _activityService = activityService;
            StartUpdateSizes();
        }
        
        /// <summary>
        /// Publishes only when some inset differs from the stored one by more than 0.001; since all
        /// start at zero, a measured top of 0 publishes nothing.
        /// </summary>
        private void SetInsets(double left, double top, double right, double bottom)
        {
            if (Math.Abs(SafeAreaInsetsLeft - left) > 0.001 ||
                Math.Abs(SafeAreaInsetsTop - top) > 0.001 ||
                Math.Abs(SafeAreaInsetsRight - right) > 0.001 ||
                Math.Abs(SafeAreaInsetsBottom - bottom) > 0.001)
            {
                SafeAreaInsetsLeft = left;
                SafeAreaInsetsTop = top;
                SafeAreaInsetsRight = right;
                SafeAreaInsetsBottom = bottom;
                _changed.OnNext(this);
            }
        }

        /// <summary>
        /// Runs from the constructor without being awaited and stops after the first successful
        /// measurement, so later layout changes are not tracked.
        /// </summary>
        async void StartUpdateSizes()
        {
            while (true)
            {
                if (TryGetDecorViewPadding(out var statusBarHeight))
                {
                    SetInsets(0, statusBarHeight, 0, 0);
                    return;
                }
                await System.Threading.Tasks.Task.Delay(17);
            }
        }
        
        /// <summary>
        /// Also sets ScreenWidth and ScreenHeight; e.g. 1080 by 2400 pixels at density 2.625 gives
        /// about 411.4 by 914.3.
        /// </summary>
        private bool TryGetDecorViewPadding(out int topPadding)
        {
#pragma warning disable CA1422
            try
            {
                if (_activityService.Activity == null)
                {
                    topPadding = 0;
                    return false;
                }

                var resDisplayMetrics = _activityService.Activity.Resources.DisplayMetrics;
                
                var scaleFactor = resDisplayMetrics.Density;
                ScreenWidth = resDisplayMetrics.WidthPixels / scaleFactor;
                ScreenHeight = resDisplayMetrics.HeightPixels / scaleFactor;
                
                var window = _activityService.Activity.Window;
                var contentView = window.FindViewById(Android.Resource.Id.Content);
                // A zero height means layout has not happened yet, so false is returned and the
                // caller polls again.
                if (contentView.Height > 0)
                {
                    var visibleRect = new Rect();
                    window.DecorView.GetWindowVisibleDisplayFrame(visibleRect);
                    // Visible-frame top minus content top, converted to dp and truncated; e.g. 63
                    // px and 0 px at density 2.625 give 24.
                    topPadding = (int)(visibleRect.Top / scaleFactor - contentView.Top / scaleFactor);
                    // Without the TranslucentStatus flag the inset is forced to 0.
                    if ((window.Attributes.Flags & WindowManagerFlags.TranslucentStatus) == 0)
                    {
                        topPadding = 0;
                    }

                    return true;
                }
            }
            catch (Exception e)
            {
                Log.Error(e);
            }
            topPadding = 0;
            return false;
#pragma warning restore CA1422
        }

        /// <summary>
        /// Looks up the system status_bar_height dimension and converts it to dp, truncated; a
        /// resource id of 0 means not found and gives false.
        /// </summary>
        public bool TryGetStatusBarHeight(out int titleBarHeight)
        {
#pragma warning disable CA1422
            try
            {
                var resourceId = _activityService.Activity.Resources.GetIdentifier("status_bar_height", "dimen", "android");
                if (resourceId > 0)
                {
                    var statusBarHeight = _activityService.Activity.Resources.GetDimensionPixelSize(resourceId);
                    float scaleFactor = _activityService.Activity.Resources.DisplayMetrics.Density;
                    titleBarHeight = (int)(statusBarHeight / scaleFactor);
                    return true;
                }
            }
            catch (Exception e)
            {
                Log.Error(e);
            }
            titleBarHeight = 0;
            return false;
#pragma warning restore CA1422
        }

        public string GetAppVersion()
        {
#pragma warning disable CA1422
            // Any error, including a missing activity or package info, is logged and gives an
            // empty string.
            try
            {
                var packageManager = _activityService.Activity.PackageManager;
                var packageInfo = packageManager?.GetPackageInfo(_activityService.Activity.PackageName, 0);
                return packageInfo!.VersionName;
            }
            catch (Exception e)
            {
                Log.Error(e);
                return "";
            }
#pragma warning restore CA1422
        }
        public string GetDeviceName()
        {
            try
            {
                // Manufacturer, device and display build values separated by "|".
                return $"{Android.OS.Build.Manufacturer}|{Android.OS.Build.Device}|{Android.OS.Build.Display}";
            }
            catch (Exception e)
            {
                Log.Error(e);
            }
            return "Android Device";
        }
        public string GetSystemName() => "Android";
        /// <summary>
        /// Joins system name, device name and app version with "|", e.g.
        /// "Android|maker|device|display|version".
        /// </summary>
        public string GetAppInfo() => $"{GetSystemName()}|{GetDeviceName()}|{GetAppVersion()}";
    }
}
