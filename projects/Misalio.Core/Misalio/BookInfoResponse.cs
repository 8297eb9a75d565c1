namespace Misalio;

public class BookInfoResponse
{
   public class Result : BookResult
   {
      public int max_quantity;
      public double price_next_level;
      public PriceInfo text;

      // the cart's items as an older version kept them
      public int quantity;
      /// <summary>
      /// Cast straight to ConditionTypes and EditionTypes during cart migration, so stored numbers
      /// must match the enum values.
      /// </summary>
      public int condition;
      public int edition;

      public class PriceInfo
      {
         public double Average;
         public double Good;
         public double New;
      }
   }
}
