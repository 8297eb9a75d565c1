/*
 * Exercises the sign-in and registration pages by typing into labelled fields and pressing
 * buttons, checking that each rejected attempt raises the expected alert before a valid one
 * produces a session. Both tests capture that session through the view model's success callback in
 * _session and poll it, and between attempts they wait for the view model's Loading flag to drop.
 * The number passed to Alerted is the running count of alerts the test expects so far.
 */
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Maui.Controls;
using Misalio.Core.Models;
using Misalio.Model;
using Misalio.Pages2;
using Xunit;

namespace Misalio.Tests.Pages {
    [Collection("MisalioServer")]
    public class SignInPageTests : PageDriver {
        /// <summary>
        /// Set only by the success callbacks, so it stays null until a sign-in or registration
        /// completes.
        /// </summary>
        private Session? _session;

        [Fact]
        public async Task LoginWithEmailAndPassword() {
            // The account gets password "secret", so the first attempt with "guess" is rejected
            // and the second succeeds.
            await MisalioApi.Register(Email, "secret", null);
            Cart.Add(new CartItem2("9780132350884", 1, ConditionTypes.New, EditionTypes.UsEdition, true));
            var sessions = new SessionManager(Storage);
            var vm = new LoginPage2ViewModel(null, Cart, Cfg, Books, Alert, null, sessions, null, Tracker, null, null, null, null, true) {
                LoginSuccess = it => _session = it,
            };
            var page = Show(new LoginPage2(Phone), vm);

            Type(page, "EMAIL", Email);
            Type(page, "PASSWORD", "guess");
            Press(page, "Sign in");
            Assert.Equal("Sign in: Wrong email or password", await Alerted(1));
            // Lets the failed attempt finish before the right password is entered.
            await Until(() => !vm.Loading);
            Type(page, "PASSWORD", "secret");
            Press(page, "Sign in");
            await Until(() => _session != null);

            Assert.Equal(Email, _session!.Email);
            Assert.Same(_session, sessions.CurrentSession);
            await Until(() => Tree(page).OfType<Label>().Any(it => it.Text == "Last step to earn $15.00" && it.IsVisible));
        }

        [Fact]
        public async Task RegistrationChecksTheEntriesThenSignsIn() {
            var vm = new RegistrationLogin2ViewModel(Alert, Cart, Cfg, Books, new SessionManager(Storage), Tracker,
                () => { }, () => { }, it => _session = it, false);
            var page = Show(new RegistrationLogin2Page(Phone), vm);

            // The repeat password is always "secret", so of the three failing calls only the one
            // passing "other" breaks the password match.
            async Task<string> Register(string email, string repeatEmail, string password, int n) {
                Type(page, "EMAIL", email);
                Type(page, "REPEAT EMAIL", repeatEmail);
                Type(page, "PASSWORD", password);
                Type(page, "REPEAT PASSWORD", "secret");
                Press(page, "Register");
                var alert = await Alerted(n);
                await Until(() => !vm.Loading);
                return alert;
            }

            Assert.Equal("Registration: Email is incorrect", await Register("ann", "ann", "secret", 1));
            Assert.Equal("Registration: The two email addresses must match", await Register(Email, "x" + Email, "secret", 2));
            Assert.Equal("Registration: Passwords must match", await Register(Email, Email, "other", 3));
            // The email fields still hold the valid matching address from the last call, so only
            // the password needs correcting.
            Type(page, "PASSWORD", "secret");
            Press(page, "Register");
            await Until(() => _session != null);

            Assert.Equal(Email, _session!.Email);
            Assert.False(Find<Label>(page, it => it.Text == "Last step to earn $0.00").IsVisible);
        }
    }
}
