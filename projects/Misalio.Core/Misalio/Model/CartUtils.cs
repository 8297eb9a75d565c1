/*
 * Cart helpers that total the item quantities and fetch prices per item from IBookInfoService. Its
 * tuple result gives the price first and an error text third.
 */
using System.Linq;
using System.Threading.Tasks;
using Misalio.Core.Services;

namespace Misalio.Model;

public static class CartUtils
{
   public static int GetTotalQuantity(this ICart cart)
   {
      return cart.Items.Sum(it => it.Quantity);
   }

   public static async Task<double> GetTotalOffer(this ICart cart, IBookInfoService bookInfoService)
   {
      double result = 0;
      // Iterates a copy of the items, so cart edits during the awaits cannot break enumeration.
      // Prices are fetched one after another and summed, and an empty cart gives 0.
      foreach (var item in cart.Items.ToList())
      {
         var sum = (await bookInfoService.GetPriceAsync(item.ISBN13, item.Quantity, item.Condition, item.Edition, item.FirstInCart)).Item1;
         result += sum;
      }

      return result;
   }

   public static async Task<double> GetPriceAsync(this CartItem2 self, IBookInfoService bookInfoService)
   {
      var (price, _, _) = await bookInfoService.GetPriceAsync(self.ISBN13, self.Quantity, self.Condition, self.Edition, self.FirstInCart);

      return price;
   }

   public static async Task<(double, string)> GetPriceAsync2(this CartItem2 self, IBookInfoService bookInfoService)
   {
      var (price, _, error) = await bookInfoService.GetPriceAsync(self.ISBN13, self.Quantity, self.Condition, self.Edition, self.FirstInCart);

      return (price, error);
   }
}
