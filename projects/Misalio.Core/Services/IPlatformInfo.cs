/*
 * Platform facts: safe-area insets and screen size, a stream that signals when they change, and
 * strings describing the app version, device and system.
 */
using System;

namespace Services
{
    public interface IPlatformInfo
    {
        IObservable<IPlatformInfo> Changed { get; }
        double SafeAreaInsetsLeft { get; }
        double SafeAreaInsetsRight { get; }
        double SafeAreaInsetsTop { get; }
        double SafeAreaInsetsBottom { get; }
        double ScreenWidth { get; }
        double ScreenHeight { get; }

        string GetAppVersion();
        string GetDeviceName();
        string GetSystemName();
        string GetAppInfo();
    }
}
