/*
 * Calls the test server's account API directly, without the app's pages, to check registration,
 * login, profile updates, stored sessions, social sign-in, bonus codes and selling. xUnit builds a
 * new instance for each test, so every test gets fresh in-memory storage and a random email.
 * Register signs up, logs in and stores the session through SessionManager.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Misalio.Core.Models;
using Misalio.Model;
using Utils;
using Xunit;

namespace Misalio.Tests.Core {
    [Collection("MisalioServer")]
    public class AccountTests {
        private readonly MemoryStorage _storage = new MemoryStorage();
        /// <summary>
        /// The "N" format gives 32 hex digits, so no two tests share an email.
        /// </summary>
        private readonly string _email = Guid.NewGuid().ToString("N") + "@mail.example";

        private async Task<Session> Register(SessionManager sessions) {
            await MisalioApi.Register(_email, "secret", null);
            var login = await MisalioApi.Login(_email, "secret");
            return await sessions.UpdateSessionAsync(login.userId, login.token);
        }

        [Fact]
        public async Task RegisterLoginAndCompleteTheProfile() {
            var session = await Register(new SessionManager(_storage));
            var before = await MisalioApi.ValidateUser(session);
            await MisalioApi.UserUpdate(session, _email, "Ann", "Lee", "1 Main St", "", "Austin", "TX", "73301", "5550100");

            // A new SessionManager on the same storage shows what was kept, not what was held in
            // memory.
            var sessions = new SessionManager(_storage);
            var stored = sessions.CurrentSession!;
            var valid = await sessions.GetValidSessionAsync();
            var after = await MisalioApi.ValidateUser(valid!);

            Assert.True(before.incomplete);
            Assert.Equal((session.UserId, _email), (stored.UserId, stored.Email));
            Assert.Equal(("Ann", "Lee"), (valid!.FirstName, valid.LastName));
            Assert.False(after.incomplete);
            // Indices are compared because "TX" was sent; the server may answer the code or the
            // full state name.
            Assert.Equal(StateCodes.GetIndexOf("Texas"), StateCodes.GetIndexOf(after.data.state));
            // Redirects are not followed, so the Location header shows where the authorized URL
            // leads.
            using var web = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });
            Assert.Equal("/user/orders", (await web.GetAsync(sessions.AuthorizeWebUrl("/user/orders"))).Headers.Location!.ToString());

            sessions.LogOut();
            // After LogOut, a new manager on the same storage finds no valid session.
            Assert.Null(await new SessionManager(_storage).GetValidSessionAsync());
        }

        [Fact]
        public async Task WrongPasswordTakenEmailAndRefusedSession() {
            var sessions = new SessionManager(_storage);
            var session = await Register(sessions);

            var wrong = await Assert.ThrowsAsync<Exception>(() => MisalioApi.Login(_email, "guess"));
            // The same email in upper case still counts as taken.
            var taken = await Assert.ThrowsAsync<Exception>(() => MisalioApi.Register(_email.ToUpperInvariant(), "other", null));
            await MisalioApi.DeleteAccount(session);

            Assert.Equal("Wrong email or password", wrong.ExtractMessage());
            Assert.Equal("This email is already registered", taken.ExtractMessage());
            // Once the account is deleted, the stored session is refused, and GetValidSessionAsync
            // gives null.
            Assert.Null(await sessions.GetValidSessionAsync());
        }

        [Fact]
        public async Task SocialSignInFindsTheSameUserAgain() {
            var request = new AuthorizeOAuthRequest { provider = "google", socialId = _email, email = _email, given_name = "Bo" };

            var first = await MisalioApi.AuthorizeOAuth(request, null);
            // Authorizing twice with the same socialId must give the same user.
            var again = await new SessionManager(_storage).UpdateSessionAsync(await MisalioApi.AuthorizeOAuth(request, null));

            Assert.Equal((first.UserId, "Bo", _email), (again.UserId, again.FirstName, again.Email));
        }

        [Fact]
        public async Task BonusCodeAndSellingTheCart() {
            var session = await Register(new SessionManager(_storage));
            var books = new[] { new CartItem2("9780262033848", 2, ConditionTypes.New, EditionTypes.UsEdition, true) };
            var small = new[] { new CartItem2("9780132350884", 1, ConditionTypes.Acceptable, EditionTypes.UsEdition, true) };

            var invalid = await Assert.ThrowsAsync<Exception>(() => MisalioApi.ApplyBonusCode(session, "NOPE"));
            // Accepted in lower case.
            var bonus = await MisalioApi.ApplyBonusCode(session, "spring10");
            var tooSmall = await Assert.ThrowsAsync<Exception>(() => MisalioApi.Sell(session, small, false, null));
            var first = await MisalioApi.Sell(session, books, true, bonus.code);
            var second = await MisalioApi.Sell(session, books, false, null);

            Assert.Equal("Bonus code is not valid", invalid.Message);
            // The message carries the server's minimum total, formatted with two decimals.
            Assert.Equal($"Please note min total price is ${await MisalioApi.MinTotalSafeAsync():0.00}", tooSmall.Message);
            Assert.Equal((90.2, 82.0), (first.total, second.total));
            // The two sales are expected to get consecutive order ids.
            Assert.Equal(first.order_id + 1, second.order_id);
        }
    }
}
