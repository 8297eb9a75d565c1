/*
 * Warms caches in the background for the books already in the cart. For each item it fetches the
 * book description and loads its cover image, then asks the cart for its total offer.
 */
using Misalio.Core.Services;
using Misalio.Model;
using Utils;

namespace Misalio;

public class PreloadBooksComponent
{
    readonly ICart _cart;
    readonly IBookInfoService _bookInfoService;

    public PreloadBooksComponent(
        ICart cart,
        IBookInfoService bookInfoService)
    {
        _cart = cart;
        _bookInfoService = bookInfoService;
    }

    public async void StartAsync()
    {
        try
        {
            foreach (var item in _cart.Items)
                try
                {
                    var desc = await _bookInfoService.GetBookDescriptionAsync(item.ISBN13, item.FirstInCart);
                    await desc.ImageUrl.WarmImageCacheByUrlAsync();
                }
                catch (Exception ex)
                {
                    Console.WriteLine($"PreloadBooksComponent|GetBookDescriptionAsync|{ex}");
                }

            try
            {
                await _cart.GetTotalOffer(_bookInfoService);
            }
            catch (Exception ex)
            {
                Console.WriteLine($"PreloadBooksComponent|GetTotalOffer|{ex}");
            }
        }
        catch (Exception ex)
        {
            Console.WriteLine($"PreloadBooksComponent|{ex}");
        }
    }
}
