/*
 * Factory for book-info requests, returned initialised but not yet sent, so callers start them
 * with SendAsync. Both price requests turn on the offline retry loop, and GetBookInfoRequest is
 * also given noTrack true.
 */
using Misalio.Core.Interfaces;
using Misalio.Core.Interfaces.Requests;
using Misalio.Core.Models;

namespace Misalio.Misalio.Model.Requests;

public class MisalioApiService : IMisalioApiService
{
   public IGetBookInfoRequest2 CreateGetBookInfo2(string isbn, bool firstInCart, int count, ConditionTypes condition)
   {
      var result = new GetBookInfoRequest2();
      result.Init(isbn, firstInCart, true, count, condition);
      return result;
   }

   public IGetBookInfoRequest CreateGetBookInfo(string isbn, int level, bool firstInCart)
   {
      var result = new GetBookInfoRequest();
      result.Init(isbn, level, true, firstInCart, true);
      return result;
   }

   /// <summary>
   /// Searches use level 0, tracking enabled and no offline retry, so a network failure ends at
   /// once with ErrorOrNull set.
   /// </summary>
   public IGetBookInfoRequest CreateSearch(string isbn, bool firstInCart)
   {
      var result = new GetBookInfoRequest();
      result.Init(isbn, 0, false, firstInCart, false);
      return result;
   }
}
