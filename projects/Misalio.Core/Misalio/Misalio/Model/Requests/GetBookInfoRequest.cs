/*
 * Fetches price and description data for one ISBN through MisalioApi. Init must run exactly once
 * before SendAsync, and SendAsync may run only once; WaitAsync gives other callers the same
 * completion. With offline handling on, an HttpRequestException is retried without limit while
 * InternetStatusMonitor shows offline. Any other failure, or any failure with handling off, is
 * replaced by a zeroed placeholder result and the message is kept in ErrorOrNull. Either way,
 * prices, MaxCount and BookDescription are readable once the send finishes.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Misalio.Core.Interfaces.Requests;
using Misalio.Core.Models;
using Misalio.Core.Services;
using Utils;

namespace Misalio.Misalio.Model.Requests;

internal class GetBookInfoRequest : IGetBookInfoRequest
{
   private TaskCompletionSource<BookInfoResponse.Result> _completion;
   private BookInfoResponse.Result _result;

   private bool _noTrack;
   private bool _handleNoInternetError;

   public string ISBN { get; private set; }
   public int Level { get; private set; }
   public bool FirstInCart { get; private set; }

   public DateTime ResponseTime { get; private set; }

   public string ErrorOrNull { get; private set; }

   public int MaxCount => _result.max_quantity;

   /// <summary>
   /// True when the next-level price is at least one cent, so zero or sub-cent values count as no
   /// next level.
   /// </summary>
   public bool HasNextLevel => _result.price_next_level >= 0.01;

   public BookDescription BookDescription { get; private set; }

   public double GetPrice(ConditionTypes condition, EditionTypes edition)
   {
      // Acceptable maps to the Average price field; a condition value outside the three listed
      // throws.
      return condition switch
      {
         ConditionTypes.Acceptable => _result.text.Average,
         ConditionTypes.Good => _result.text.Good,
         ConditionTypes.New => _result.text.New,
         _ => throw new ArgumentOutOfRangeException(nameof(condition), condition, null)
      };
   }

   /// <summary>
   /// A non-null ISBN marks the instance as initialised, so a second Init throws.
   /// </summary>
   public void Init(string isbn, int level, bool noTrack, bool firstInCart, bool handleNoInternetError)
   {
      if(ISBN != null)
      {
         throw new Exception("Already initialized");
      }

      ISBN = isbn;
      Level = level;
      _noTrack = noTrack;
      FirstInCart = firstInCart;
      _handleNoInternetError = handleNoInternetError;
   }

   public async Task SendAsync()
   {
      if(_completion != null)
      {
         throw new Exception("Already sent");
      }

      // Created before the first await, so WaitAsync works as soon as SendAsync has been called,
      // even before it finishes; calling WaitAsync before SendAsync finds _completion still null.
      _completion = new TaskCompletionSource<BookInfoResponse.Result>();
      ErrorOrNull = null;

      var delay = 1000;
      Exception ex = null;
      while(true)
      {
         try
         {
            _result = await MisalioApi.GetBookInfo(ISBN, Level, _noTrack, FirstInCart);
            InternetStatusMonitor.MakeOnline();
            ex = null;
            break;
         }
         catch(Exception ex1)
         {
            ex = ex1;
            if(!_handleNoInternetError || ex is not HttpRequestException)
            {
               break;
            }

            InternetStatusMonitor.MakeOffline();
            await Task.Delay(delay);
            // Each failed attempt adds 100 ms to the wait, capped at 5000 ms. The waits run 1000,
            // 1100, 1200 and so on, reaching the cap on the 41st retry.
            delay = Math.Min(delay + 100, 5000);

            CalroVioLoggerBuilder.Shared.Error(ex);
         }
      }

      // Reached only with an error that was not retried; the fallback zeroes prices and quantity
      // and puts the requested ISBN into both ISBN fields.
      if(ex != null)
      {
         ErrorOrNull = ex.ExtractMessage() ?? ex.Message ?? "Unknown";
         _result = new BookInfoResponse.Result
         {
            max_quantity = 0,
            text = new BookInfoResponse.Result.PriceInfo
            {
               Average = 0,
               New = 0,
               Good = 0
            },
            edition_price_multiplier = new BookInfoResponse.Result.EditionPriceMultiplier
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

      _completion.TrySetResult(_result);
   }

   public Task WaitAsync()
   {
      return _completion.Task;
   }
}
