/*
 * Result of placing a sell order: the order id and its total.
 */
namespace Misalio;

public class SellResponse
{
   public class Result
   {
      public int order_id;
      public double total;
   }
}
