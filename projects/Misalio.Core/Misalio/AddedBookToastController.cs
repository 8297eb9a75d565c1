/*
 * Shows a short-lived toast for a book just added to the cart. Show warms the cover image cache,
 * fills the title, cover URL and price properties, and reports each change through the callback
 * given to the constructor. It then waits 2.5 seconds, clears the properties and reports them
 * again. Each call takes its token from the source stored in _toastCts, and it stops at either
 * await if that token has been cancelled.
 */
using Misalio;
using Misalio.Core.Services;
using Utils;

namespace Misalio;

public class AddedBookToastController
{
    readonly Action<string> _raiseChanged;
    CancellationTokenSource? _toastCts;
    DateTime _toastTime = DateTime.MinValue;

    public string? AddedBookToastTitle { get; private set; }
    public string? AddedBookToastUrl { get; private set; }
    public string? AddedBookToastPrice { get; private set; }

    public AddedBookToastController(Action<string> raiseChanged)
    {
        _raiseChanged = raiseChanged;
        AddedBookToastTitle = null;
        AddedBookToastUrl = null;
        AddedBookToastPrice = null;
    }

    public async Task Show(BookDescription desc, double price)
    {
        var ct = Tasks.NewCts(ref _toastCts).Token;

        _toastTime = DateTime.Now;
        await desc.ImageUrl.WarmImageCacheByUrlAsync();
        if (ct.IsCancellationRequested)
            return;
        AddedBookToastTitle = desc.Title ?? "-";
        AddedBookToastUrl = desc.ImageUrl;
        // The price is formatted with two decimals, so 12.5 becomes "$12.50" and 3 becomes
        // "$3.00".
        AddedBookToastPrice = $"${price:0.00}";
        _raiseChanged.Invoke(nameof(AddedBookToastUrl));
        _raiseChanged.Invoke(nameof(AddedBookToastPrice));
        _raiseChanged.Invoke(nameof(AddedBookToastTitle));
        await Task.Delay(2500);
        if (ct.IsCancellationRequested)
            return;
        AddedBookToastTitle = null;
        AddedBookToastUrl = null;
        AddedBookToastPrice = null;
        _raiseChanged.Invoke(nameof(AddedBookToastTitle));
        _raiseChanged.Invoke(nameof(AddedBookToastUrl));
        _raiseChanged.Invoke(nameof(AddedBookToastPrice));
    }
}
