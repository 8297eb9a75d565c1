/*
 * Shared book fields for info and price results; GetBookCover returns the image field as it is,
 * and the edition multipliers hang off it.
 */
namespace Misalio;

public class BookResult
{
   public EditionPriceMultiplier edition_price_multiplier;
   public string image;
   public string title;
   public string isbn13;
   public string isbn10;

   public string GetBookCover() => image;

   public class EditionPriceMultiplier
   {
      public double teacher;
      public double international;
   }
}
