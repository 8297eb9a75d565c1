using Microsoft.Maui.Controls;
using Services;
using Utils;

namespace Misalio.Pages2
{
    /// <summary> A page clear of the system bars; the hardware back key runs its HardwareBackCommand. </summary>
    public abstract class InsetsPage : ContentPage
    {
        protected InsetsPage(IPlatformInfo platformInfo)
        {
            // Each insets update reassigns Padding, keeping content clear of the system bars.
            platformInfo.SubscribeInsets(p => Padding = p);
        }

        /// <summary>
        /// Hands the key to the page's back command, with the base handler as the fallback.
        /// </summary>
        protected override bool OnBackButtonPressed() => this.OnBackButtonPressed(base.OnBackButtonPressed);
    }
}
