/*
 * Declares the image, font and image factory contracts that platform code implements, and the
 * names used for image alignment.
 */
using System.Collections.Generic;
using System.IO;

namespace Widgets.Core {
    public enum ImageAlignment {
        Fill,
        /// <summary>
        /// Several names share a value: FillHorizontal equals Fill, Center equals InnerCenter and
        /// bottom_center equals InnerBottom, so a switch cannot tell them apart.
        /// </summary>
        FillHorizontal = Fill,
        InnerCenter,
        InnerBottom,
        OuterCenter,
        OuterBottom,
        Center = InnerCenter,
        bottom_center = InnerBottom,
    }

    public interface IImage {
        int PixelWidth { get; }
        int PixelHeight { get; }
    }

    public interface IFont {
        (float width, float height) MeasureText(string text, float size);
    }

    public class ImagePixels {
    }

    public interface IImageFactory {
        IImage? FromStream(Stream stream);
        IImage FromVisualUnits(int pixelWidth, int pixelHeight, double dpi, IEnumerable<AVisualUnit> units);
        IFont GetDefaultFont();
        IFont LoadFont(Stream stream);
        IFont LoadFontByName(string name);
        ImagePixels LoadImagePixels(Stream stream);
        bool SaveImage(IImage image, Stream stream);
        bool SaveImagePixels(ImagePixels image, Stream stream);
    }
}
