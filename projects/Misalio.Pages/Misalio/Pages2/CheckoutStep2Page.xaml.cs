/*
 * Keeps this checkout page's padding in step with platform insets only while the page is shown,
 * holding the live subscription in a serial slot that appearing replaces and disappearing clears.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Services;
using System.Reactive.Disposables;
using Utils;

namespace Misalio.Pages2;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class CheckoutStep2Page : ContentPage
{
    private readonly IPlatformInfo _platformInfo;
    private readonly SerialDisposable _insets = new ();

    public CheckoutStep2Page(IPlatformInfo platformInfo)
    {
        _platformInfo = platformInfo;
        InitializeComponent();

        // This subscription is disposed at once; the lasting subscription starts only in
        // OnAppearing.
        _platformInfo.SubscribeInsets(p => Padding = p).Dispose();        
    }


    protected override void OnAppearing()
    {
        _insets.Disposable = _platformInfo.SubscribeInsets(p => Padding = p);
    }

    protected override void OnDisappearing()
    {
        // Setting null disposes the held subscription.
        _insets.Disposable = null;
    }

    protected override bool OnBackButtonPressed()
    {
        return this.OnBackButtonPressed(base.OnBackButtonPressed);
    }
}
