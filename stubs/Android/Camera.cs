// Stand-in for the phone's camera and its barcode/text detector (no camera here): the app starts it while it shows a camera view; a test or host hands it frames.
using System;

namespace PhoneCamera;

public static class ScannerCamera
{
    private static Action<ScannerFrame>? s_onFrame;

    public static bool IsRunning => s_onFrame != null;
    public static bool Torch { get; set; }

    public static void Start(Action<ScannerFrame> onFrame) => s_onFrame = onFrame;

    // Stops the camera while it still hands its frames to onFrame; the torch goes off with it.
    public static void Stop(Action<ScannerFrame> onFrame)
    {
        if (s_onFrame == onFrame)
            (s_onFrame, Torch) = (null, false);
    }

    // Stand-in: the camera sees this frame; the running camera's app gets it. False when the camera is not running.
    public static bool DeliverFrame(ScannerFrame frame)
    {
        var onFrame = s_onFrame;
        onFrame?.Invoke(frame);
        return onFrame != null;
    }
}

// A frame of width x height pixels, turned by rotation degrees, and the barcode values and texts the detector finds on it.
public sealed class ScannerFrame(int width, int height, int rotation, string[] barcodes, string[] texts)
{
    public int Width { get; } = width;
    public int Height { get; } = height;
    public int Rotation { get; } = rotation;
    public string[] Barcodes { get; } = barcodes;
    public string[] Texts { get; } = texts;
}
