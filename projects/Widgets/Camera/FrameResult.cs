/*
 * Bundles a frame's detection result with its size, its rotation in degrees and a pixel reader
 * supplied by the caller.
 */
using Widgets.Core;

namespace Widgets.Camera
{
  public class FrameResult
  {
    public readonly DetectorResult DetectorResult;
    public readonly int Width;
    public readonly int Height;
    public readonly int Rotation;
    public readonly GetPixelDelegate GetPixel;

    public FrameResult(DetectorResult detectorResult, int width, int height, int rotation, GetPixelDelegate getPixel)
    {
      DetectorResult = detectorResult;
      Width = width;
      Height = height;
      Rotation = rotation;
      GetPixel = getPixel;
    }

    public (int, int) GetPreviewSize()
    {
      // Quarter turns swap the sides, so 1920×1080 at 90 gives (1080, 1920). Any value other than
      // 90 or 270, such as 360 or −90, keeps (Width, Height).
      switch (Rotation)
      {
        case 0:
        case 180:
          return (Width, Height);
        case 90:
        case 270:
          return (Height, Width);
        default:
          return (Width, Height);
      }
    }

    public delegate RgbaColor GetPixelDelegate(int x, int y);
  }
}
