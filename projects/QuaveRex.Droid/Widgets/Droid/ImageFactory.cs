/*
 * Creates images and fonts for the core layer from streams, app assets or the default typeface.
 * Images are decoded with BitmapFactory. Fonts are wrapped in Font objects bound to the context
 * given at construction.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using Core = Widgets.Core;
using UI = Android.Graphics;

namespace Widgets.Droid
{
    public class ImageFactory : Core.IImageFactory
    {
        private readonly string _cacheDir;
        private readonly Android.Content.Res.AssetManager _assets;
        private readonly Font _defaultFont;
        private readonly Android.Content.Context _context;

        public ImageFactory(Android.Content.Context context)
        {
            _context = context;
            _cacheDir = context.CacheDir.AbsolutePath;
            _assets = context.Assets;
            // The default font is built once, with a null typeface, and the same object is
            // returned by every GetDefaultFont call.
            _defaultFont = new Font(null, context);
        }

        public Core.IImage? FromStream(Stream stream)
        {
            var bitmap = UI.BitmapFactory.DecodeStream(stream);
            // DecodeStream yields null when the stream cannot be decoded, so the caller receives
            // null instead of an exception.
            if (bitmap == null)
                return null;

            return new Image(bitmap);
        }

        public Core.ImagePixels LoadImagePixels(Stream stream)
        {
            throw new NotImplementedException();
        }

        public bool SaveImagePixels(Stream stream, Core.ImagePixels image)
        {
            throw new NotImplementedException();
        }

        public Core.IFont LoadFont(Stream stream)
        {
            // Typeface.CreateFromFile needs a file path, so the stream is copied into a fixed file
            // in the cache directory, and that file is removed once the typeface exists.
            var fontPath = _cacheDir + "/font-8738rtgfksdgof23478.ttf";
            try
            {
                // Any leftover file is removed first, because File.OpenWrite does not truncate and
                // stale bytes past the new font's length would otherwise remain. Delete failures
                // are ignored.
                File.Delete(fontPath);
            }
            catch { }

            using (var fout = File.OpenWrite(fontPath))
            {
                stream.CopyTo(fout);
            }

            var typeface = UI.Typeface.CreateFromFile(fontPath);
            try
            {
                File.Delete(fontPath);
            }
            catch { }

            return new Font(typeface, _context);
        }

        public Core.IFont GetDefaultFont()
        {
            return _defaultFont;
        }

        public Core.IFont LoadFontByName(string name)
        {
            // Loads the typeface from the app's assets by file name; each call creates a new Font.
            return new Font(UI.Typeface.CreateFromAsset(_assets, name), _context);
        }

        public Core.IImage FromVisualUnits(int pixelWidth, int pixelHeight, double dpi, IEnumerable<Core.AVisualUnit> units)
        {
            throw new NotImplementedException();
        }

        public bool SaveImage(Core.IImage image, Stream stream)
        {
            throw new NotImplementedException();
        }

        public bool SaveImagePixels(Core.ImagePixels image, Stream stream)
        {
            throw new NotImplementedException();
        }
    }
}
