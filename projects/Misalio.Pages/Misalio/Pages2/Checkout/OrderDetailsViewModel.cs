/*
 * Checkout summary view model over a cart. The constructor starts a fire-and-forget load that
 * first computes the total offer, then fetches each item's description and price in turn. Books is
 * assigned once, after every item finishes, so the view receives the full list in one change
 * notification.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Misalio.Core.Services;
using Misalio.Model;
using Utils;

namespace Misalio.Pages2.Checkout;

class OrderDetailsViewModel : NotifyPropertyChanged
{
   private readonly ICart _cart;
   private IEnumerable<object> _books;
   private bool _loading;

   private double _totalPrice;

   public OrderDetailsViewModel(Action closeAction, ICart cart,
      IBookInfoService bookInfoService)
   {
      _cart = cart;

      // Setting Loading and waiting a frame lets the loading state render before closeAction runs.
      Close = async () =>
      {
         Loading = true;
         await Tasks.NextFrame();
         closeAction.Invoke();
      };

      Tasks.AsyncVoid(async () =>
      {
         TotalPrice = await _cart.GetTotalOffer(bookInfoService);

         var books = new List<OrderDetailsItemViewModel>();

         foreach (var cartItem in _cart.Items)
         {
            var bookDescription =
               await bookInfoService.GetBookDescriptionAsync(cartItem.ISBN13, cartItem.FirstInCart);
            var price = await cartItem.GetPriceAsync(bookInfoService);
            var item = new OrderDetailsItemViewModel(
               bookDescription.ImageUrl,
               bookDescription.Title,
               bookDescription.ISBN13,
               bookDescription.ISBN10,
               cartItem.Condition,
               cartItem.Edition,
               cartItem.Quantity,
               price);

            books.Add(item);
         }

         Books = books;
      });

   }

   public System.Action Close { get; }

   /// <summary>
   /// Computed from the cart on each read and not announced through Setter, so it reflects the cart
   /// only when the view reads it again. A total of 1 gives the singular form.
   /// </summary>
   public string TotalCountStr
   {
      get
      {
         int totalCount = _cart.Items.Sum(it => it.Quantity);
         return totalCount == 1 ? $"1 book," : $"{totalCount} books,";
      }
   }

   public double TotalPrice
   {
      get => _totalPrice;
      set => Setter(ref _totalPrice, value, nameof(TotalPrice));
   }

   public IEnumerable<object> Books
   {
      get => _books;
      set => Setter(ref _books, value, nameof(Books));
   }

   public bool Loading
   {
      get => _loading;
      private set => Setter(ref _loading, value, nameof(Loading));
   }
}
