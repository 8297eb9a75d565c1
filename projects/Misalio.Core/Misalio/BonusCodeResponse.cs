/*
 * Holds the result of applying a bonus code: the code, its description and its percent.
 */
namespace Misalio;

public class BonusCodeResponse
{
   public class Result
   {
      public string code;
      public string description;
      public double percent;
   }
}
