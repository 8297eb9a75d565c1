/*
 * Holds one detection pass's output: the camera dimensions plus the recognised text blocks and
 * barcodes, each with a string and four corner points. The constructor copies the given sequences
 * into new arrays, so later changes to the source collections do not show up here, and a null
 * sequence throws.
 */
using System.Linq;
using System.Collections.Generic;
using Widgets.Core;

namespace Widgets.Camera
{
  public class DetectorResult
  {
    public readonly int CameraWidth;
    public readonly int CameraHeight;
    public readonly TextBlock[] TextBlocks;
    public readonly Barcode[] Barcodes;

    public DetectorResult(int cameraWidth, int cameraHeight, IEnumerable<TextBlock> textBlocks, IEnumerable<Barcode> barcodes)
    {
      CameraWidth = cameraWidth;
      CameraHeight = cameraHeight;
      TextBlocks = textBlocks.ToArray();
      Barcodes = barcodes.ToArray();
    }

    public class TextBlock
    {
      public readonly string Text;
      public readonly Vector2 P1;
      public readonly Vector2 P2;
      public readonly Vector2 P3;
      public readonly Vector2 P4;

      public TextBlock(string text, Vector2 p1, Vector2 p2, Vector2 p3, Vector2 p4)
      {
        Text = text;
        P1 = p1;
        P2 = p2;
        P3 = p3;
        P4 = p4;
      }

      /// <summary>
      /// The array needs at least four entries; only the first four are used, in order, as P1 to
      /// P4.
      /// </summary>
      public TextBlock(string text, Vector2[] corners): this(text, corners[0], corners[1], corners[2], corners[3]) {}
    }

    public class Barcode
    {
      public readonly string Value;
      public readonly Vector2 P1;
      public readonly Vector2 P2;
      public readonly Vector2 P3;
      public readonly Vector2 P4;

      public Barcode(string value, Vector2 p1, Vector2 p2, Vector2 p3, Vector2 p4)
      {
        Value = value;
        P1 = p1;
        P2 = p2;
        P3 = p3;
        P4 = p4;
      }

      /// <summary>
      /// The same four-corner rule applies as for TextBlock.
      /// </summary>
      public Barcode(string value, Vector2[] corners): this(value, corners[0], corners[1], corners[2], corners[3]) {}
    }
  }
}
