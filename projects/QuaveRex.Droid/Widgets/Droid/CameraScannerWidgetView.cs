/*
 * Binds a CameraScannerWidget to the shared ScannerCamera. While the widget is set and visible,
 * the camera runs and follows the widget's torch setting. Each frame it delivers is filtered by
 * the widget's scan mode and stored on the widget as a FrameResult. Binding another widget drops
 * every subscription of the previous one and stops the camera for it.
 */
using Android.Views;
using Android.Widget;
using PhoneCamera;
using Widgets.Camera;
using Widgets.Core;
using Utils;

namespace Widgets.Droid;

public class CameraScannerWidgetModule {
    public static void Register(ViewFactory viewFactory) {
        viewFactory.RegisterView<CameraScannerWidget, CameraScannerWidgetView>(vf => new CameraScannerWidgetView(vf));
    }
}

/// <summary>Runs the camera while its widget is shown; each detected frame becomes the widget's Frame.</summary>
class CameraScannerWidgetView : FrameLayout, IWidgetView {
    readonly CompositeDisposable _disposables = new();

    public readonly BindableValue<CameraScannerWidget?> WidgetValue = new(null);

    public CameraScannerWidgetView(ViewFactory factory) : base(factory.Context) {
        _factory = factory;

        // Zero size, so the view takes no room in its parent.
        LayoutParameters = new FrameLayout.LayoutParams(0, 0);
        WidgetValue.Changed += OnWidgetChanged;
    }

    void OnWidgetChanged() {
        // Clearing runs the stop action added below for the previous widget, so its camera session
        // ends before the new widget is wired.
        _disposables.Clear();
        if (WidgetValue.Value is not { } widget) return;
        widget.BasicSubscriptions(this, _factory, _disposables);
        // Subscribe calls the handler at once, so the camera starts or stops right away for the
        // new widget.
        widget.VisibleValue.Subscribe(OnCameraChanged, _disposables);
        widget.TorchValue.Subscribe(OnCameraChanged, _disposables);
        _disposables.Add(() => ScannerCamera.Stop(OnFrame));
    }

    void OnCameraChanged() {
        if (WidgetValue.Value is { Visible: true } widget) {
            ScannerCamera.Start(OnFrame);
            ScannerCamera.Torch = widget.Torch;
        } else {
            ScannerCamera.Stop(OnFrame);
        }
    }

    void OnFrame(ScannerFrame frame) {
        // Post runs the work on the view's UI thread, and the widget is read again there since it
        // may have been cleared in the meantime.
        Post(() => {
            if (WidgetValue.Value is not { } widget) return;
            var mode = widget.ScanMode;
            // Example: in TextOnly mode the barcodes become empty and only frame.Texts go through.
            var barcodes = mode is CameraScannerWidgetMode.BarcodeOnly or CameraScannerWidgetMode.BarcodeAndText ? frame.Barcodes : [];
            var texts = mode is CameraScannerWidgetMode.TextOnly or CameraScannerWidgetMode.BarcodeAndText ? frame.Texts : [];
            // Each text block and barcode gets a four-corner array left at zero points.
            var detection = new DetectorResult(frame.Width, frame.Height,
                texts.Select(it => new DetectorResult.TextBlock(it, new Vector2[4])),
                barcodes.Select(it => new DetectorResult.Barcode(it, new Vector2[4])));
            widget.Frame = new FrameResult(detection, frame.Width, frame.Height, frame.Rotation, null);
        });
    }

    readonly ViewFactory _factory;
    public View AndroidView => this;

    public AWidget? Widget {
        get => WidgetValue.Value;
        set => WidgetValue.TrySetValue(value);
    }
}
