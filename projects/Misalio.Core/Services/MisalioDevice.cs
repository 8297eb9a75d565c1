/*
 * Tells which store platform the app runs on: iOS on iOS, GooglePlay everywhere else; Amazon is
 * never returned here.
 */
using System;

namespace Services
{
    public static class MisalioDevice
    {
        public enum PlatformId
        {
            iOS,
            GooglePlay,
            Amazon,
        }

        public static PlatformId RuntimePlatform => OperatingSystem.IsIOS() ? PlatformId.iOS : PlatformId.GooglePlay;
    }
}
