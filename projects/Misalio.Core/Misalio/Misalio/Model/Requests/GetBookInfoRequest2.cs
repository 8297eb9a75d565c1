/*
 * Same single-use send and offline-retry scheme as GetBookInfoRequest, but it asks
 * MisalioApi.GetFullPriceSell for a count and condition and yields one flat price. IsCompleted
 * becomes true just before the completion is signalled, whether the call succeeded or fell back to
 * the placeholder, so pollers and WaitAsync awaiters see the same end state. ResponseCount holds
 * the items_count from the answer, which callers can compare with RequestCount.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Misalio.Core.Interfaces.Requests;
using Misalio.Core.Models;
using Misalio.Core.Services;
using Utils;

namespace Misalio.Misalio.Model.Requests;

internal class GetBookInfoRequest2 : IGetBookInfoRequest2
{
   private TaskCompletionSource<FullPriceSellResponse.Result> _completion;
   private FullPriceSellResponse.Result _result;

   private bool _handleNoInternetError;

   /// <summary>
   /// False until SendAsync finishes, then set true even after a failure, so it means done rather
   /// than successful.
   /// </summary>
   public bool IsCompleted { get; private set; }

   public string ISBN { get; private set; }
   public bool FirstInCart { get; private set; }
   public ConditionTypes Condition { get; private set; }

   public int RequestCount { get; private set; }

   public DateTime ResponseTime { get; private set; }

   public string ErrorOrNull { get; private set; }

   public int ResponseCount { get; private set; }

   public BookDescription BookDescription { get; private set; }

   public double GetPrice(EditionTypes edition)
   {
      return _result.price;
   }

   /// <summary>
   /// A second call throws, because a non-null ISBN marks the instance as initialised.
   /// </summary>
   public void Init(string isbn, bool firstInCart, bool handleNoInternetError,
      int requestCount, ConditionTypes condition)
   {
      if(ISBN != null)
      {
         throw new Exception("Already initialized");
      }

      ISBN = isbn;
      FirstInCart = firstInCart;
      _handleNoInternetError = handleNoInternetError;
      RequestCount = requestCount;
      Condition = condition;
      IsCompleted = false;
   }

   public async Task SendAsync()
   {
      if(_completion != null)
      {
         throw new Exception("Already sent");
      }

      // Created synchronously before any await, so WaitAsync can be called right after SendAsync
      // is started.
      _completion = new TaskCompletionSource<FullPriceSellResponse.Result>();
      ErrorOrNull = null;

      var delay = 1000;
      Exception ex = null;
      while(true)
      {
         try
         {
            _result = await MisalioApi.GetFullPriceSell(ISBN, RequestCount, Condition, FirstInCart);
            InternetStatusMonitor.MakeOnline();
            ex = null;
            break;
         }
         catch(Exception ex1)
         {
            ex = ex1;
            // Retrying continues only for HttpRequestException with offline handling on. Each wait
            // is 100 ms longer than the last, from 1000 ms up to 5000 ms.
            if(!_handleNoInternetError || ex is not HttpRequestException)
            {
               break;
            }

            InternetStatusMonitor.MakeOffline();
            await Task.Delay(delay);
            delay = Math.Min(delay + 100, 5000);

            CalroVioLoggerBuilder.Shared.Error(ex);
         }
      }

      if(ex != null)
      {
         ErrorOrNull = ex.ExtractMessage() ?? ex.Message ?? "Unknown";
         // The fallback sets only the edition multipliers and description fields, with the
         // requested ISBN in both ISBN fields. Price and items_count keep whatever a new Result
         // holds.
         _result = new FullPriceSellResponse.Result
         {
            edition_price_multiplier = new FullPriceSellResponse.Result.EditionPriceMultiplier
            {
               teacher = 0,
               international = 0
            },
            image = "",
            title = "",
            isbn13 = ISBN,
            isbn10 = ISBN
         };
      }

      BookDescription = new BookDescription(_result.image, _result.title, _result.isbn13, _result.isbn10, _result.GetBookCover(), ErrorOrNull);
      ResponseTime = DateTime.Now;
      ResponseCount = _result.items_count;

      IsCompleted = true;
      _completion.TrySetResult(_result);
   }

   public Task WaitAsync()
   {
      return _completion.Task;
   }
}
