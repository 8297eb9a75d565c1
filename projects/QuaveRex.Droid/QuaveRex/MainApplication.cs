/*
 * Android entry point that runs CustomerIOService.Init before MAUI starts, then builds the app
 * through MauiProgram.CreateMauiApp.
 */
using Android.App;
using Android.Runtime;
using Microsoft.Maui;
using Microsoft.Maui.Hosting;

namespace QuaveRex;

[Application]
public class MainApplication : MauiApplication
{
    /// <summary>
    /// Android's runtime uses this (IntPtr, JniHandleOwnership) constructor to create the managed
    /// wrapper for the Java application object.
    /// </summary>
    public MainApplication(IntPtr handle, JniHandleOwnership ownership) : base(handle, ownership)
    {
    }

    public override void OnCreate()
    {
        CustomerIOService.Init(this);
        base.OnCreate();
    }

    protected override MauiApp CreateMauiApp() => MauiProgram.CreateMauiApp();
}
