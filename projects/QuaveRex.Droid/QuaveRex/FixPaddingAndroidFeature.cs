/*
 * Keeps the bottom padding of the MAUI navigation-bar view in step with the window insets on API
 * 35 and later. Assigning Window runs OnChanged, which finds the action-bar root view, moves its
 * LayoutChange subscription to the current view, and then sets the padding. Each later layout pass
 * calls OnChanged again.
 */
using Android.OS;
using Android.Views;
using Widgets.Core;

namespace QuaveRex;

/// <summary>
/// Adjusts the bottom padding on Android 15 (API 35) and later devices, as the system enforces edge-to-edge layout.
/// </summary>
internal class FixPaddingAndroidFeature
{
    /// <summary>
    /// This single shared instance holds the subscribed view across every call to OnChanged.
    /// </summary>
    public static FixPaddingAndroidFeature Instance = new FixPaddingAndroidFeature();

    private View? _actionRootView;
    private Window? _window;

    private FixPaddingAndroidFeature()
    {

    }

    public Window? Window
    {
        get => _window;
        set
        {
            _window = value;
            OnChanged();
        }
    }

    public void OnChanged()
    {
        if (OperatingSystem.IsAndroidVersionAtLeast(35))
        {
            var actionRootView = Window.DecorView.FindViewById(Resource.Id.action_bar_root);
            // When the action-bar root view changes, the handler is removed from the old view
            // first. Otherwise the old view would stay subscribed and keep calling OnChanged.
            if (actionRootView != _actionRootView)
            {
                if (_actionRootView != null)
                    _actionRootView.LayoutChange -= OnLayoutChange;
                _actionRootView = actionRootView;
                if (_actionRootView != null)
                    _actionRootView.LayoutChange += OnLayoutChange;
            }

            // The padding target is two levels up from the action-bar root, and it is adjusted
            // only when both parents are Views.
            if (actionRootView?.Parent is View actionBarOverlaidDecorView &&
                actionBarOverlaidDecorView.Parent is View mauiNavigationBarStyleView)
            {
                var insets = Window.DecorView.RootWindowInsets;
                if (insets != null)
                {
                    // The extra bottom inset beyond the stable inset, for example 900 - 130 = 770.
                    // When both insets are equal, the padding is 0.
                    int mauiFixPadding = insets.SystemWindowInsetBottom - insets.StableInsetBottom;
                    
                    // SetPadding triggers a new layout, and the layout change calls OnChanged
                    // again. Skipping equal values keeps this from looping.
                    if (mauiFixPadding != mauiNavigationBarStyleView.PaddingBottom)
                    {
                        mauiNavigationBarStyleView.SetPadding(
                            mauiNavigationBarStyleView.PaddingLeft,
                            mauiNavigationBarStyleView.PaddingTop,
                            mauiNavigationBarStyleView.PaddingRight,
                            mauiFixPadding
                        );
                    }
                }
            }
        }
    }

    private void OnLayoutChange(object? sender, View.LayoutChangeEventArgs e)
    {
        OnChanged();
    }
}
