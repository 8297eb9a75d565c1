/*
 * Lets a page hand its hardware back button to a bound command, and passes safe-area insets to a
 * callback as a Thickness in left, top, right, bottom order.
 */
using System.Windows.Input;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Services;

namespace Utils;

public static class PageUtils
{
    public static readonly BindableProperty HardwareBackCommandProperty = BindableProperty.CreateAttached("HardwareBackCommand", typeof(ICommand), typeof(PageUtils), null);

    /// <summary>
    /// Meant to be called from a page's OnBackButtonPressed override with the base implementation
    /// as baseImpl. When a command is attached, it runs with a null parameter and true is returned,
    /// so the base back navigation does not happen.
    /// </summary>
    public static bool OnBackButtonPressed(this Page page, Func<bool> baseImpl)
    {
        if (page.GetValue(HardwareBackCommandProperty) is not ICommand command)
            return baseImpl();
        command.Execute(null);
        return true;
    }

    // Calls back at once with the current insets, then on each change.
    public static IDisposable SubscribeInsets(this IPlatformInfo platformInfo, Action<Thickness> action)
    {
        action(Insets(platformInfo));
        return platformInfo.Changed.Subscribe(it => action(Insets(it)));
    }

    static Thickness Insets(IPlatformInfo it) =>
        new Thickness(it.SafeAreaInsetsLeft, it.SafeAreaInsetsTop, it.SafeAreaInsetsRight, it.SafeAreaInsetsBottom);
}
