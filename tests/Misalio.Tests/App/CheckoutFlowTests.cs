/*
 * Checks the checkout against the test server, from the cart through sign-in and three steps to
 * the confirmation text. AtStep3 prepares a signed-in user whose profile already has a name and
 * address, plus a cart with one book, so steps 1 and 2 pass with Next alone. Two tests start
 * there: one checks that a bonus code outlives a visit to the order details and reaches the order
 * total, the other that a failing user check after the PayPal page alerts and returns to step 3.
 */
using System.Linq;
using System.Threading.Tasks;
using CalroVio.NewPages;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Misalio.Core.Models;
using Misalio.Model;
using Misalio.Pages2;
using Misalio.Pages2.Checkout;
using Misalio.Views;
using Widgets.Browser;
using Xunit;

namespace Misalio.Tests.App {
    [Collection("MisalioServer")]
    public class CheckoutFlowTests : AppDriver {
        [Fact]
        public async Task CartThroughSignInAndThreeStepsToTheThankYouPage() {
            // The user is registered but not signed in, so Checkout leads to the login page.
            await MisalioApi.Register(Email, "secret", null);
            await StartAtHome();
            // Auto-add is on here, so the scan goes straight into the cart.
            Scan("9780134685991");
            await Showing("Added to cart");
            TapIcon("tab_cart_gray.png");

            var cart = await Shown<CartPage2>();
            // The book title comes from the server later, so the test waits for its label.
            await Until(() => Tree(cart).OfType<Label>().Any(it => it.Text == "Effective Java"));
            Tap(cart, "Condition guide");
            Assert.Contains("<h2>Like New</h2>", (await Shown<WebPageWidget>()).Html);
            Page.SendBackButtonPressed();
            // After going back, Shown waits for the page's new view model before Checkout is
            // pressed.
            cart = await Shown<CartPage2>();
            Press(cart, "Checkout");

            var login = await Shown<LoginPage2>();
            Type(login, "EMAIL", Email);
            Type(login, "PASSWORD", "secret");
            Press(login, "Sign in");

            var step1 = await Shown<CheckoutStep1Page>();
            Type(step1, "FIRST NAME", "Ann");
            Type(step1, "LAST NAME", "Lee");
            Type(step1, "PHONE", "5550100");
            Press(step1, "Next");

            var step2 = await Shown<CheckoutStep2Page>();
            Type(step2, "STREET NUM, P.O. BOX, C/O", "1 Main St");
            Type(step2, "CITY", "Austin");
            ((PickerDialog)NameScope.GetNameScope(step2).FindByName("pickerDialog")).SelectItemAndHideCommand.Execute("Texas");
            Type(step2, "ZIP", "73301");
            Press(step2, "Next");

            var step3 = await Shown<CheckoutStep3Page>();
            await Until(() => Tree(step3).OfType<Label>().Any(it => it.Text == "Effective Java"));
            // The spaces are part of the label text and must match exactly.
            Tap(step3, " I agree to the ");
            Press(step3, "Sell books");

            await Showing("confirmed, follow the steps below");
            // A completed sale leaves the cart empty.
            Assert.Empty(Container.Cart.Items);
            Page.SendBackButtonPressed();
            await Shown<HomePageWidget>();
        }

        // A signed-in user with name and address, and a book in the cart, at step 3.
        private async Task<(Session, CheckoutStep3Page)> AtStep3() {
            var session = await SignedIn();
            // The profile is filled here, so Next passes steps 1 and 2 without typing.
            await MisalioApi.UserUpdate(session, Email, "Ann", "Lee", "1 Main St", "", "Austin", "TX", "73301", "5550100");
            // Added before the app starts, so the app finds the book already in the cart.
            Cart.Add(new CartItem2("9780134685991", 1, ConditionTypes.New, EditionTypes.UsEdition, true));
            await StartAtHome();
            TapIcon("tab_cart_gray.png");
            var cart = await Shown<CartPage2>();
            await Until(() => Tree(cart).OfType<Label>().Any(it => it.Text == "Effective Java"));
            Press(cart, "Checkout");
            Press(await Shown<CheckoutStep1Page>(), "Next");
            Press(await Shown<CheckoutStep2Page>(), "Next");
            return (session, await Shown<CheckoutStep3Page>());
        }

        [Fact]
        public async Task ABonusCodeAppliedAtStep3StaysAfterOrderDetailsAndGoesWithTheOrder() {
            var (_, step3) = await AtStep3();
            ((Entry)NameScope.GetNameScope(step3).FindByName("BonusCodeEntry")).Text = "welcome5";
            Tap(step3, "Apply");
            // Typed in lower case, and expected back as "WELCOME5".
            await Until(() => ((CheckoutStep3ViewModel)step3.BindingContext).BonusCode == "WELCOME5");
            Tap(step3, "Show more");
            await Shown<OrderDetailsPage>();
            Page.SendBackButtonPressed();

            step3 = await Shown<CheckoutStep3Page>();
            var vm = (CheckoutStep3ViewModel)step3.BindingContext;
            // The code must return and loading must finish before the bonus label is checked.
            await Until(() => vm.BonusCode == "WELCOME5" && !vm.Loading);
            Assert.True(Find<Label>(step3, it => it.Text == "+5% to your first order").IsVisible);
            // The total the server answered for the order, on its way to the thank-you page.
            var total = 0.0;
            // Wraps OpenThankYou to record the total t, then calls the saved original, so
            // navigation to the thank-you page goes on.
            var openThankYou = vm.OpenThankYou;
            vm.OpenThankYou = (s, t, o) => openThankYou(s, total = t, o);
            Tap(step3, " I agree to the ");
            Press(step3, "Sell books");
            await Showing("confirmed, follow the steps below");
            Assert.Equal(25.2, total);
        }

        [Fact]
        public async Task AUserCheckThatFailsAfterThePayPalPageShowsItsErrorAndStep3() {
            var (session, step3) = await AtStep3();
            ((CheckoutStep3ViewModel)step3.BindingContext).UsePaypalPayment();
            var browser = Widgets(await Shown<WebPageWidget>()).OfType<BrowserWidget>().Single();
            // Deleting the account before the redirect makes the app's user check fail.
            await MisalioApi.DeleteAccount(session);
            // Setting CurrentUrl acts as the browser arriving at the PayPal identity page.
            browser.CurrentUrl = $"http://{MisalioApi.Host}/paypal/process/identity?user={session.UserId}&email=ann.pay@mail.example";
            Assert.Equal("Paypal: Session expired, please sign in again", await Alerted(1));
            await Shown<CheckoutStep3Page>();
        }
    }
}
