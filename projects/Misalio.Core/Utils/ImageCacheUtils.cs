namespace Utils;

public static class ImageCacheUtils
{
    // The app's image repository loads and keeps the images by URL.
    public static Func<string, Task>? Loader { get; set; }

    /// <summary>
    /// Does nothing when the url is null or empty, or when no Loader has been set.
    /// </summary>
    public static Task WarmImageCacheByUrlAsync(this string? url) =>
        string.IsNullOrEmpty(url) || Loader == null ? Task.CompletedTask : Loader(url);
}
