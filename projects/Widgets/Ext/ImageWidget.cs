/*
 * Draws one image scaled into the widget's area according to ImageAlignment, emitting a single
 * ImageUnit from OnVisual. Changing Image or ImageAlignment calls InvalidateVisual, so the visual
 * is rebuilt with the new value.
 */
using System.Collections.Generic;
using System.Linq;
using Widgets.Core;

namespace Widgets.Ext {
    public class ImageWidget : CanvasWidget {
        private IImage? _image;
        private ImageAlignment _imageAlignment;

        public IImage? Image {
            get => _image;
            set {
                _image = value;
                InvalidateVisual();
            }
        }

        public ImageAlignment ImageAlignment {
            get => _imageAlignment;
            set {
                _imageAlignment = value;
                InvalidateVisual();
            }
        }

        public override IEnumerable<AVisualUnit> OnVisual(double width, double height) {
            // With no image the sequence is empty and nothing is drawn.
            if (Image == null)
                yield break;

            double left, top, w, h;
            switch (ImageAlignment) {
                // Inner modes use the smaller scale factor, so the whole image fits inside the
                // area with its aspect ratio kept: a 200x100 area and a 400x400 image give factor
                // 0.25, a 100x100 image at left 50, top 0.
                case ImageAlignment.InnerCenter: {
                    double wfactor = width / Image.PixelWidth;
                    double hfactor = height / Image.PixelHeight;
                    var factor = System.Math.Min(wfactor, hfactor);
                    w = Image.PixelWidth * factor;
                    h = Image.PixelHeight * factor;
                    left = width / 2 - w / 2;
                    top = height / 2 - h / 2;
                    break;
                }
                case ImageAlignment.InnerBottom: {
                    double wfactor = width / Image.PixelWidth;
                    double hfactor = height / Image.PixelHeight;
                    var factor = System.Math.Min(wfactor, hfactor);
                    w = Image.PixelWidth * factor;
                    h = Image.PixelHeight * factor;
                    left = width / 2 - w / 2;
                    // Bottom variants keep horizontal centring but put the image's lower edge on
                    // the area's lower edge.
                    top = height - h;
                    break;
                }
                // Outer modes use the larger factor, so the image covers the whole area and may
                // extend past it: the same 200x100 area and 400x400 image give factor 0.5, a
                // 200x200 image at left 0, top -50.
                case ImageAlignment.OuterCenter: {
                    double wfactor = width / Image.PixelWidth;
                    double hfactor = height / Image.PixelHeight;
                    var factor = System.Math.Max(wfactor, hfactor);
                    w = Image.PixelWidth * factor;
                    h = Image.PixelHeight * factor;
                    left = width / 2 - w / 2;
                    top = height / 2 - h / 2;
                    break;
                }
                case ImageAlignment.OuterBottom: {
                    double wfactor = width / Image.PixelWidth;
                    double hfactor = height / Image.PixelHeight;
                    var factor = System.Math.Max(wfactor, hfactor);
                    w = Image.PixelWidth * factor;
                    h = Image.PixelHeight * factor;
                    left = width / 2 - w / 2;
                    // Here the same example gives top -100, so all of the overflow is above the
                    // area.
                    top = height - h;
                    break;
                }
                // Any other alignment stretches the image over the full area, ignoring its aspect
                // ratio.
                default: {
                    left = 0;
                    top = 0;
                    w = width;
                    h = height;
                    break;
                }
            }

            yield return new ImageUnit {
                X = left,
                Y = top,
                Width = w,
                Height = h,
                Image = Image
            };
        }
    }
}
