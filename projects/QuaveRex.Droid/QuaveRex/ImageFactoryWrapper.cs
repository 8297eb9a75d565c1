/*
 * Adapts the shared IImageFactory interface to Android by passing calls to a
 * Widgets.Droid.ImageFactory tied to the activity that AndroidActivityService currently reports.
 * Only stream decoding and font loading are passed on. The other members throw
 * NotSupportedException.
 */
using System.Runtime.CompilerServices;
using Android.Content;
using Services;
using Widgets.Core;

namespace QuaveRex;

public class ImageFactoryWrapper : IImageFactory
{
    private readonly AndroidActivityService _lifecycleService;

    public ImageFactoryWrapper(AndroidActivityService lifecycleService)
    {
        _lifecycleService = lifecycleService;
    }

    /// <summary>
    /// Factories are keyed weakly by Context, so a cached factory does not keep a finished activity
    /// alive. Each context gets exactly one factory.
    /// </summary>
    private static readonly ConditionalWeakTable<Context, Widgets.Droid.ImageFactory> _imageFactoryCache = new();

    /// <summary>
    /// The factory is created on the first request for a context and reused afterwards.
    /// </summary>
    private IImageFactory GetImageFactory(Context context)
    {
        if (!_imageFactoryCache.TryGetValue(context, out var imageFactory))
            _imageFactoryCache.Add(context, imageFactory = new Widgets.Droid.ImageFactory(context));
        return imageFactory;
    }

    public IImage FromStream(Stream stream)
    {
        // The activity is looked up on every call, so a new activity after recreation gets its own
        // factory.
        return GetImageFactory(_lifecycleService.Activity).FromStream(stream);
    }

    public IImage FromVisualUnits(int pixelWidth, int pixelHeight, double dpi, IEnumerable<AVisualUnit> units)
    {
        throw new NotSupportedException();
    }

    public IFont GetDefaultFont()
    {
        return GetImageFactory(_lifecycleService.Activity).GetDefaultFont();
    }

    public IFont LoadFont(Stream stream)
    {
        return GetImageFactory(_lifecycleService.Activity).LoadFont(stream);
    }

    public IFont LoadFontByName(string name)
    {
        throw new NotSupportedException();
    }

    public ImagePixels LoadImagePixels(Stream stream)
    {
        throw new NotSupportedException();
    }

    public bool SaveImage(IImage image, Stream stream)
    {
        throw new NotSupportedException();
    }

    public bool SaveImagePixels(ImagePixels image, Stream stream)
    {
        throw new NotSupportedException();
    }
}
