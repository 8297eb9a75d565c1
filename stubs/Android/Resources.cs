// Stand-in for the Android resource designer and framework ids (Android.Resource, Android.Manifest).
namespace _Microsoft.Android.Resource.Designer
{
    /// <summary>
    /// Empty here; the generated designer class holds the app's resource ids.
    /// </summary>
    public class Resource
    {
    }

    public class ResourceConstant
    {
        public class Id
        {
            public const int action_bar_root = 0x7f080037;
        }
    }
}

namespace Android
{
    public sealed class Resource
    {
        public static class Id
        {
            public const int Content = 0x01020002;
            public const int Message = 0x0102000b;
            public const int Title = 0x01020016;
        }

        public static class Style
        {
            public const int ThemeHoloLight = 0x0103006e;
        }
    }

    public sealed class Manifest
    {
        public static class Permission
        {
            public const string Camera = "android.permission.CAMERA";
            public const string Vibrate = "android.permission.VIBRATE";
            public const string PostNotifications = "android.permission.POST_NOTIFICATIONS";
        }
    }
}
