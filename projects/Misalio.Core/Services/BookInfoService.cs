/*
 * Fetches book descriptions, quantity splits and prices through request objects from the API
 * service, and caches them in memory. Level requests sit in lists keyed by ISBN and cart flag,
 * where the list index is the level. Once a description arrives, the same list is also keyed under
 * its ISBN-10 and ISBN-13. Price requests are kept separately, keyed by ISBN, cart flag and
 * condition, and are dropped after a minute. Start runs a loop that re-sends stale level requests,
 * and the last price for each ISBN is persisted through storage.
 */
using Misalio.Core.Interfaces;
using Misalio.Core.Interfaces.Requests;
using Misalio.Core.Models;
using Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Misalio.Core.Services
{
    /// <summary>
    /// Book metadata with readonly fields. Both ISBN forms are upper-cased to match the upper-cased
    /// lookup keys. A null ISBN argument throws.
    /// </summary>
    public class BookDescription
    {
        public readonly string ImageUrl;
        public readonly string Title;
        public readonly string BookCover;
        public readonly string ISBN10;
        public readonly string ISBN13;
        public readonly string ErrorOrNull;

        public BookDescription(
            string imageUrl,
            string title,
            string isbn13,
            string isbn10,
            string bookCover,
            string errorOrNull)
        {
            ImageUrl = imageUrl;
            Title = title;
            BookCover = bookCover;
            ISBN13 = isbn13.ToUpperInvariant();
            ISBN10 = isbn10.ToUpperInvariant();
            ErrorOrNull = errorOrNull;
        }
    }

    public class BookInfoService : IBookInfoService
    {
        public const double MinPrice = 0.01d;

        /// <summary>
        /// The same list instance can sit under several keys (the entered ISBN, ISBN-10 and
        /// ISBN-13).
        /// </summary>
        private readonly Dictionary<string, List<IGetBookInfoRequest>> _requests =
            new Dictionary<string, List<IGetBookInfoRequest>>();

        /// <summary>
        /// Each list holds price requests for one ISBN, cart flag and condition; the requests
        /// differ by requested count.
        /// </summary>
        private readonly Dictionary<string, List<IGetBookInfoRequest2>> _fastRequests =
            new Dictionary<string, List<IGetBookInfoRequest2>>();

        private readonly IMisalioApiService _misalioApiService;
        private readonly IStorage _storage;

        public BookInfoService(
            IMisalioApiService misalioApiService,
            IStorage storage)
        {
            _misalioApiService = misalioApiService;
            _storage = storage;
        }

        /// <summary>
        /// The key prefix must match GetPriceSaved. PreparePriceResult calls this with the
        /// request's ISBN.
        /// </summary>
        public void SavePrice(string isbn13, double price)
        {
            _storage.SaveDouble("price_for_isbn_" + isbn13, price);
        }

        /// <summary>
        /// Returns 0 as the fallback when nothing is stored. Unlike GetPriceAsync, this does not
        /// upper-case the ISBN.
        /// </summary>
        public double GetPriceSaved(string isbn)
        {
            return _storage.LoadDouble("price_for_isbn_" + isbn, 0);
        }

        /// <summary>
        /// Get-or-create: a missing key gets a new empty list stored under it, so callers can add
        /// to the result. A key looks like "&lt;isbn&gt;-True-Good".
        /// </summary>
        private List<IGetBookInfoRequest2> GetReq2(string isbn, bool firstInCart, ConditionTypes condition)
        {
            var strKey = string.Format("{0}-{1}-{2}", isbn, firstInCart, condition);
            if (!_fastRequests.TryGetValue(strKey, out var list))
            {
                _fastRequests[strKey] = list = new List<IGetBookInfoRequest2>();
            }
            return list;
        }

        private void SaveReq2(IGetBookInfoRequest2 req)
        {
            GetReq2(req.ISBN, req.FirstInCart, req.Condition).Add(req);
        }

        private List<IGetBookInfoRequest> GetReqList(string isbn, bool firstInCart)
        {
            var strKey = string.Format("{0}-{1}", isbn, firstInCart);
            if (!_requests.TryGetValue(strKey, out var list))
            {
                _requests[strKey] = list = new List<IGetBookInfoRequest>();
            }
            return list;

        }

        /// <summary>
        /// Finds the list under the request's ISBN-13 and replaces the entry at its level. If the
        /// level is at or past the list length, or no list exists yet, the request is dropped, so a
        /// refresh never grows a list.
        /// </summary>
        private void SaveReq(IGetBookInfoRequest req)
        {
            var all = GetReqList(req.BookDescription.ISBN13, req.FirstInCart);
            if (req.Level >= all.Count)
            {
                return;
            }

            all[req.Level] = req;
        }

        /// <summary>
        /// Points both the ISBN-13 and ISBN-10 keys at this list, so lookups by either form share
        /// cached levels. Any other list under those keys is replaced.
        /// </summary>
        private void LinkReqList(
            string isbn10, string isbn13,
            bool firstInCart,
            List<IGetBookInfoRequest> list)
        {
            {
                var strKey = string.Format("{0}-{1}", isbn13, firstInCart);
                if (!_requests.TryGetValue(strKey, out var all13) ||
                    all13 != list)
                {
                    _requests[strKey] = list;
                }
            }

            {
                var strKey = string.Format("{0}-{1}", isbn10, firstInCart);
                if (!_requests.TryGetValue(strKey, out var all10) ||
                    all10 != list)
                {
                    _requests[strKey] = list;
                }
            }
        }

        /// <summary>
        /// Because this is async void, the caller cannot await it or see its failures. Every 10
        /// seconds it refreshes requests older than 5 minutes. Cancelling the delay throws
        /// TaskCanceledException, which is caught, and then the loop condition ends the loop.
        /// </summary>
        async public void Start(CancellationToken token)
        {
            // The buffer is reused across passes and is only cleared at the end of a completed
            // pass.
            var tmp = new List<IGetBookInfoRequest>();

            while (!token.IsCancellationRequested)
            {
                try
                {
                    await Task.Delay(10000, token);
                    await RefreshPricesInternalAsync(
                        tmp,
                        DateTime.Now.AddMinutes(-5));
                }
                catch (TaskCanceledException) { }
                catch { }
            }
        }

        /// <summary>
        /// On-demand refresh with a stricter cutoff of one minute and a fresh buffer.
        /// </summary>
        public async Task RefreshPricesAsync()
        {
            await RefreshPricesInternalAsync(
                new List<IGetBookInfoRequest>(),
                DateTime.Now.AddMinutes(-1));
        }

        private async Task RefreshPricesInternalAsync(
            ICollection<IGetBookInfoRequest> tmp,
            DateTime expire)
        {
            // Distinct compares list references, so a list stored under several keys is refreshed
            // once. ToList snapshots the values before any awaits.
            var all = _requests.Values.ToList().Distinct().ToList();
            foreach (var list in all)
            {
                for (int level = 0; level < list.Count; level++)
                {
                    var req = list[level];
                    await req.WaitAsync();
                    // With Start's cutoff, a response 3 minutes old is kept and one 6 minutes old
                    // is re-requested at the same level.
                    if (req.ResponseTime >= expire)
                    {
                        continue;
                    }

                    var req2 = _misalioApiService.CreateGetBookInfo(req.ISBN, level, req.FirstInCart);
                    // Not awaited, so the replacements run concurrently. WaitAsync below waits for
                    // them.
                    req2.SendAsync();
                    tmp.Add(req2);
                }
            }

            if (tmp.Count == 0)
            {
                return;
            }

            // Replacements are written back only after all of them finish.
            await Task.WhenAll(tmp.Select((it) => it.WaitAsync()));
            foreach (var it in tmp)
            {
                SaveReq(it);
            }
            tmp.Clear();
        }

        /// <summary>
        /// Walks the levels, reusing cached requests or creating and sending new ones, and adds up
        /// MaxCount until quantity is covered. Example: quantity 5, level 0 with MaxCount 3 and a
        /// next level, then level 1 with MaxCount 4. The count goes 3, then 7, and the loop stops
        /// with two levels. The shared list itself is returned.
        /// </summary>
        private async Task<IReadOnlyList<IGetBookInfoRequest>> ValidateAsync(string isbn, int quantity, bool firstInCart)
        {
            var list = GetReqList(isbn, firstInCart);
            int level = 0;
            for (int count = 0; count < quantity;)
            {
                IGetBookInfoRequest req;
                if (level < list.Count)
                {
                    req = list[level];
                }
                else
                {
                    req = _misalioApiService.CreateGetBookInfo(isbn, level, firstInCart);
                    list.Add(req);

                    await req.SendAsync();

                    // Linking needs the description, which is read right after the first send.
                    LinkReqList(req.BookDescription.ISBN10, req.BookDescription.ISBN13, firstInCart, list);
                }

                await req.WaitAsync();
                if (req.MaxCount < 1)
                {
                    // An empty level 0 stays cached so its description remains available. An empty
                    // later level is removed along with every level after it.
                    if (level > 0)
                    {
                        list.RemoveRange(level, list.Count - level);
                    }
                    break;
                }

                count += req.MaxCount;
                if (!req.HasNextLevel)
                {
                    // Trims cached levels beyond the last one.
                    if (level + 1 < list.Count)
                    {
                        list.RemoveRange(level + 1, list.Count - level - 1);
                    }
                    break;
                }
                level += 1;
            }

            return list;
        }

        /// <summary>
        /// Upper-cases so that an "x" check digit matches; a null ISBN throws.
        /// </summary>
        private static void FixISBN(ref string isbn)
        {
            isbn = isbn.ToUpperInvariant();
        }

        /// <summary>
        /// Returns (price, count, error). On error it returns zeros and the message and saves
        /// nothing. Otherwise the returned count is ResponseCount, which may differ from the count
        /// that was asked for.
        /// </summary>
        private (double, int, string) PreparePriceResult(
            IGetBookInfoRequest2 req,
            EditionTypes edition)
        {
            if (req.ErrorOrNull != null)
            {
                System.Console.WriteLine("req.ErrorOrNull:" + req.ErrorOrNull);
                return (0, 0, req.ErrorOrNull);
            }

            var price = req.GetPrice(edition);
            SavePrice(req.ISBN, price);
            return (price, req.ResponseCount, null);
        }

        /// <summary>
        /// Three-stage lookup after expiring entries older than a minute. First it reuses a request
        /// whose RequestCount equals count. Next it waits for all the rest and matches on
        /// ResponseCount. Otherwise it sends a new request. Example: a request for 10 copies that
        /// came back with ResponseCount 6 serves a later call for 6.
        /// </summary>
        public async Task<(double, int, string)> GetPriceAsync(
            string isbn,
            int count,
            ConditionTypes condition,
            EditionTypes edition,
            bool firstInCart)
        {
            FixISBN(ref isbn);

            var list = GetReq2(isbn, firstInCart, condition);

            var expire = DateTime.Now.AddMinutes(-1);
            list.RemoveAll((it) => it.ResponseTime < expire);

            var req = list.FirstOrDefault((it) => it.RequestCount == count);
            if (req != null)
            {
                await req.WaitAsync();
                return PreparePriceResult(req, edition);
            }

            await Task.WhenAll(list.Select((it) => it.WaitAsync()));

            req = list.FirstOrDefault((it) => it.ResponseCount == count);
            if (req != null)
            {
                return PreparePriceResult(req, edition);                
            }

            req = _misalioApiService.CreateGetBookInfo2(isbn, firstInCart, count, condition);
            // Stored before sending, so a concurrent call with the same count waits on this
            // request instead of sending another.
            SaveReq2(req);
            await req.SendAsync();

            return PreparePriceResult(req, edition);
        }

        /// <summary>
        /// Gives each level, in order, up to its MaxCount. Example: quantity 5 with MaxCounts 3 and
        /// 4 gives [3, 2]. If the levels run out first, the parts add up to less than quantity. A
        /// quantity of zero or less gives an empty list.
        /// </summary>
        public async Task<IReadOnlyList<int>> SplitByLevelsAsync(string isbn, int quantity, bool firstInCart)
        {
            FixISBN(ref isbn);
            var list = await ValidateAsync(isbn, quantity, firstInCart);

            var result = new List<int>();

            var count = quantity;
            int level = 0;
            while (count > 0)
            {
                if (level >= list.Count)
                {
                    break;
                }

                var req = list[level];
                result.Add(Math.Min(count, req.MaxCount));
                count -= req.MaxCount;
                level += 1;
            }

            return result;
        }

        public async Task<BookDescription> SearchAsync(string isbn, bool firstInCart)
        {
            // Not cached, and the ISBN is not upper-cased.
            var req = _misalioApiService.CreateSearch(isbn, firstInCart);
            await req.SendAsync();

            return req.BookDescription;
        }

        public async Task<BookDescription> GetBookDescriptionAsync(string isbn, bool firstInCart)
        {
            FixISBN(ref isbn);
            // With quantity 1, ValidateAsync always leaves the level-0 entry, so index 0 exists.
            var list = await ValidateAsync(isbn, 1, firstInCart);
            var req = list[0];
            return req.BookDescription;
        }
    }
}
