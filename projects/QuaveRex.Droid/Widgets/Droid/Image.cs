/*
 * Wraps an Android Bitmap as a core image and reports the bitmap's pixel size; a null bitmap is
 * rejected at construction.
 */
using System;
using Core = Widgets.Core;
using UI = Android.Graphics;

namespace Widgets.Droid
{
    class Image : Core.IImage
    {
        public readonly UI.Bitmap Bitmap;

        public int PixelWidth => Bitmap.Width;

        public int PixelHeight => Bitmap.Height;

        public Image(UI.Bitmap bitmap)
        {
            Bitmap = bitmap ?? throw new ArgumentNullException(nameof(bitmap));
        }
    }
}
