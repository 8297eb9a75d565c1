/*
 * Runs BookInfoService against the local server that ServerFixture starts for the "MisalioServer"
 * collection, with quotes saved to a MemoryStorage. The tests check search by ISBN-10 giving the
 * ISBN-13 form, prices by condition and count, splitting a count into levels, and unknown or
 * unbought books. They also check that an unreachable server reports no connection while a pending
 * quote waits, and that Bootstrapper registers a usable service.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using Misalio.Core.Interfaces;
using Misalio.Core.Models;
using Misalio.Core.Module;
using Misalio.Core.Services;
using Misalio.Misalio.Model.Requests;
using Services;
using Utils;
using Xunit;

namespace Misalio.Tests.Core {
    /// <summary>
    /// Joining the collection starts the server and sets MISALIO_API_URL first, and keeps these
    /// tests from running alongside others while one of them changes that variable.
    /// </summary>
    [Collection("MisalioServer")]
    public class QuoteTests {
        private readonly MemoryStorage _storage = new MemoryStorage();
        private readonly BookInfoService _service;

        public QuoteTests() {
            _service = new BookInfoService(new MisalioApiService(), _storage);
        }

        [Fact]
        public async Task QuoteForKnownIsbnByConditionAndCount() {
            // A ten-digit ISBN is searched, and the result carries the thirteen-digit ISBN13.
            var desc = await _service.SearchAsync("0134685997", true);
            var good = await _service.GetPriceAsync("9780134685991", 4, ConditionTypes.Good, EditionTypes.UsEdition, true);
            var acceptable = await _service.GetPriceAsync("9780134685991", 1, ConditionTypes.Acceptable, EditionTypes.UsEdition, true);

            Assert.Equal(("Effective Java", "9780134685991", null), (desc.Title, desc.ISBN13, desc.ErrorOrNull));
            Assert.EndsWith("/covers/9780134685991.png", desc.ImageUrl);
            // Four Good copies quote 3 × 18.5 + 9.25 = 64.75, so the fourth copy is priced at half
            // the first three; the count comes back as 4.
            Assert.Equal((3 * 18.5 + 9.25, 4, null), good);
            Assert.Equal((14.0, 1, null), acceptable);
            // The saved price is 14.0, the last quote asked for this ISBN (one Acceptable copy),
            // not the earlier four-copy total.
            Assert.Equal(14.0, _service.GetPriceSaved("9780134685991"));
        }

        [Fact]
        public async Task SplitByLevelsFollowsTheServersDemand() {
            // The levels need not add up to the count asked: 12 gives 5+5+2 = 12, but 9 gives 3+2
            // = 5.
            Assert.Equal(new[] { 5, 5, 2 }, await _service.SplitByLevelsAsync("9780262033848", 12, false));
            Assert.Equal(new[] { 3, 2 }, await _service.SplitByLevelsAsync("9780134685991", 9, false));
            Assert.Equal("Introduction to Algorithms", (await _service.GetBookDescriptionAsync("0262033844", false)).Title);
        }

        [Fact]
        public async Task UnknownIsbnAndBookNotBought() {
            var unknown = await _service.SearchAsync("9780306406157", false);
            // An ISBN-10 with a lowercase x check digit is accepted; a book the server doesn't buy
            // quotes (0, 0, null).
            var notBought = await _service.GetPriceAsync("020161622x", 1, ConditionTypes.New, EditionTypes.UsEdition, false);

            Assert.Equal(("Book not found", "9780306406157"), (unknown.ErrorOrNull, unknown.ISBN13));
            Assert.False(unknown.ErrorOrNull.IsNoInternetConnection());
            Assert.Equal((0, 0, null), notBought);
        }

        [Fact]
        public async Task ServerDownGivesNoConnectionAndQuotesRetryUntilItAnswers() {
            // Kept so the finally block can put the real server address back.
            var url = Environment.GetEnvironmentVariable("MISALIO_API_URL");
            // FreePort stops its listener before returning, so nothing answers on this port and
            // every request fails to connect.
            Environment.SetEnvironmentVariable("MISALIO_API_URL", "http://127.0.0.1:" + ServerFixture.FreePort());
            Task<(double, int, string)> price;
            try {
                var desc = await _service.SearchAsync("9780132350884", false);
                Assert.True(desc.ErrorOrNull.IsNoInternetConnection());
                Assert.False(await MisalioApi.CheckInternet());

                // Subscribed before the quote starts, so the switch to offline that the request
                // causes is not missed.
                var offline = InternetStatusMonitor.Online.FirstAsync(it => !it).ToTask();
                price = _service.GetPriceAsync("9780132350884", 1, ConditionTypes.New, EditionTypes.UsEdition, false);
                await offline;
                // The quote is still pending while offline; it waits and retries instead of
                // failing.
                Assert.False(price.IsCompleted);
            }
            finally {
                // Once the real URL is back, the pending quote can reach the server and complete
                // with 15.0 below.
                Environment.SetEnvironmentVariable("MISALIO_API_URL", url);
            }

            Assert.Equal((15.0, 1, null), await price);
            // The monitor reports online again after the retried request got through.
            Assert.True(await InternetStatusMonitor.Online.FirstAsync());
        }

        [Fact]
        public async Task BootstrapperRegistersAWorkingBookInfoService() {
            // The API service and storage are registered before Bootstrapper.Register, which needs
            // both to build the IBookInfoService.
            var scope = new AppScope();
            scope.RegisterCtor(c => new MisalioApiService()).AsInterface<IMisalioApiService>();
            scope.RegisterCtor(c => _storage).AsInterface<IStorage>();
            new Bootstrapper().Register(scope);

            var service = scope.Get<IBookInfoService>();

            // Two Get calls return the same instance, so the service is registered as a single
            // instance.
            Assert.Same(service, scope.Get<IBookInfoService>());
            Assert.Equal("Clean Code", (await service.SearchAsync("9780132350884", false)).Title);
        }
    }
}
