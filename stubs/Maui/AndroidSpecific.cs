// Stand-in for .NET MAUI Controls: the Android platform-specific settings of the application (recorded only).
using FormsApplication = Microsoft.Maui.Controls.Application;

namespace Microsoft.Maui.Controls.PlatformConfiguration.AndroidSpecific;

public enum WindowSoftInputModeAdjust { Pan, Resize, Unspecified }

public static class Application
{
    public static readonly BindableProperty WindowSoftInputModeAdjustProperty = BindableProperty.CreateAttached("WindowSoftInputModeAdjust",
        typeof(WindowSoftInputModeAdjust), typeof(Application), WindowSoftInputModeAdjust.Pan);

    public static IPlatformElementConfiguration<Android, FormsApplication> SetWindowSoftInputModeAdjust(
        this IPlatformElementConfiguration<Android, FormsApplication> config, WindowSoftInputModeAdjust value)
    {
        // The value is only stored here. MAUI also applies the mode to the Android window.
        config.Element.SetValue(WindowSoftInputModeAdjustProperty, value);
        return config;
    }
}
