/*
 * Wraps another IPlatformInfo and passes through every value except the top and bottom safe-area
 * insets, which are always 0.
 */
using Services;

namespace QuaveRex;

internal class MauiAndroidPlatformInfo : IPlatformInfo
{
    private readonly IPlatformInfo _other;

    public MauiAndroidPlatformInfo(IPlatformInfo other)
    {
        _other = other;
    }
    public IObservable<IPlatformInfo> Changed => _other.Changed;
    
    public double SafeAreaInsetsLeft => _other.SafeAreaInsetsLeft;
    public double SafeAreaInsetsRight => _other.SafeAreaInsetsRight;
    /// <summary>
    /// On Android, vertical insets are handled natively, for example by the bottom-padding fix, so
    /// the shared layout adds none of its own.
    /// </summary>
    public double SafeAreaInsetsTop => 0;
    public double SafeAreaInsetsBottom => 0;
    public double ScreenWidth => _other.ScreenWidth;
    public double ScreenHeight => _other.ScreenHeight;

    public string GetAppVersion() => _other.GetAppVersion();
    public string GetDeviceName() => _other.GetDeviceName();
    public string GetSystemName() => _other.GetSystemName();
    public string GetAppInfo() => _other.GetAppInfo();
}
