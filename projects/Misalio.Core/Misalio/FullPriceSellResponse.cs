/*
 * Price result for selling a book: the base book fields plus price and item count.
 */
namespace Misalio;

public class FullPriceSellResponse
{
   public class Result : BookResult
   {
      public double price;
      public int items_count;
   }
}
