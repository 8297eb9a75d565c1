/*
 * Drives the three checkout steps for a signed-in user on the local server. Steps 1 and 2 share
 * one CheckoutParams, so the contact fields typed in step 1 and the address typed in step 2 end up
 * in the same user, checked by reading it back from the server. Step 3 applies and removes bonus
 * codes, then sells the cart and expects the thank-you callback.
 */
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Misalio.Core.Models;
using Misalio.Model;
using Misalio.Pages2;
using Misalio.Storyboards;
using Misalio.Views;
using Xunit;

namespace Misalio.Tests.Pages {
    [Collection("MisalioServer")]
    public class CheckoutPageTests : PageDriver {
        /// <summary>
        /// Counters for the back and next callbacks, shared by steps 1 and 2.
        /// </summary>
        private int _back, _next;

        [Fact]
        public async Task ContactsAndAddressUpdateTheUser() {
            var session = await SignedIn();
            // One CheckoutParams built from the session and the validated user; both steps edit
            // it.
            var model = new CheckoutParams(session, await MisalioApi.ValidateUser(session), null, null);
            var step1 = Show(new CheckoutStep1Page(Phone), new CheckoutStep1ViewModel(Alert, Tracker, model, () => _back++, () => _next++));

            // Pressing Next with the fields empty fails on the first name first.
            Press(step1, "Next");
            Assert.Equal("Checkout: First name is required", await Alerted(1));
            Type(step1, "FIRST NAME", "Ann");
            Type(step1, "LAST NAME", "Lee");
            Type(step1, "PHONE", "5550100");
            Press(step1, "Next");
            // The EMAIL box is expected to be hidden for this user.
            Assert.False(Find<TextBox>(step1, it => it.Label == "EMAIL").IsVisible);
            // The page handles the back button and calls back once; _next is 1 from the valid
            // Next.
            Assert.True(step1.SendBackButtonPressed());
            Assert.Equal((1, 1), (_back, _next));

            var vm = new CheckoutStep2ViewModel(Alert, Tracker, model, () => _back++, () => _next++);
            var step2 = Show(new CheckoutStep2Page(Phone), vm);
            Press(step2, "Next");
            Assert.Equal("Checkout: 'Street num, P.O. box, c/o' is required", await Alerted(2));
            Type(step2, "STREET NUM, P.O. BOX, C/O", "1 Main St");
            Type(step2, "CITY", "Austin");
            ((PickerDialog)NameScope.GetNameScope(step2).FindByName("pickerDialog")).SelectItemAndHideCommand.Execute("Texas");
            // A four-digit ZIP is rejected with the same "required" message as an empty one.
            Type(step2, "ZIP", "7330");
            Press(step2, "Next");
            Assert.Equal("Checkout: ZIP is required", await Alerted(3));
            Type(step2, "ZIP", "73301");
            Press(step2, "Next");
            // The save to the server is asynchronous, so this polls for the next callback.
            await Until(() => _next == 2);

            var user = (await MisalioApi.ValidateUser(session)).data;
            Assert.Equal("Texas", Find<PickerButton>(step2, it => true).Text);
            Assert.Equal(("Ann", "Lee", "5550100", "1 Main St", "Austin", "TX", "73301"),
                (user.firstName, user.lastName, user.phone, user.address1, user.city, user.state, user.zip));
            // With every field filled, the payload is no longer marked incomplete.
            Assert.False(model.Payload.incomplete);
        }

        [Fact]
        public async Task BonusCodeAndSellingTheBooks() {
            var session = await SignedIn();
            // Two New copies of Effective Java are the only items sold.
            Cart.Add(new CartItem2("9780134685991", 2, ConditionTypes.New, EditionTypes.UsEdition, true));
            (double Total, string OrderId)? thankYou = null;
            var vm = new CheckoutStep3ViewModel(Cart, Cfg, Books, Alert, Tracker, session, "", () => { }, () => { }, () => { }) {
                // Captures the total and order id passed to the thank-you page.
                OpenThankYou = (s, t, o) => thankYou = (t, o),
            };
            var page = Show(new CheckoutStep3Page(Phone), vm);
            var entry = (Entry)NameScope.GetNameScope(page).FindByName("BonusCodeEntry");
            // Waits until the cart's book row has loaded.
            await Until(() => Tree(page).OfType<Label>().Any(it => it.Text == "Effective Java"));

            entry.Text = "nope";
            Tap(page, "Apply");
            Assert.Equal("Bonus code: Bonus code is not valid", await Alerted(1));
            // A lowercase code is accepted and kept in upper case.
            entry.Text = "spring10";
            Tap(page, "Apply");
            await Until(() => vm.BonusCode == "SPRING10");
            Assert.False(entry.IsVisible);
            Assert.True(Find<Label>(page, it => it.Text == "+10% to your offer").IsVisible);
            Tap(page, "Remove");
            // Remove clears the code and the entry text and shows the entry again.
            Assert.Equal((null, "", true), (vm.BonusCode, entry.Text, entry.IsVisible));

            entry.Text = "welcome5";
            Tap(page, "Apply");
            // Also waits for loading to end, so the price refresh is done before the sell button
            // is checked.
            await Until(() => vm.BonusCode == "WELCOME5" && !vm.Loading);
            var sell = Find<ButtonPrimary>(page, it => it.Text == "Sell books");
            Assert.False(sell.IsEnabled);
            // Selling stays disabled until the agreement label, with its spaces, is tapped.
            Tap(page, " I agree to the ");
            Assert.True(sell.IsEnabled);
            Press(page, "Sell books");
            await Until(() => thankYou != null);

            // 50.4 is the 48.00 of the two copies plus 5%.
            Assert.Equal(50.4, thankYou!.Value.Total);
            Assert.True(int.Parse(thankYou.Value.OrderId) > 0);
            // A completed sale empties the cart.
            Assert.Empty(Cart.Items);
            Assert.Equal(2, Tree(page).OfType<Label>().Count(it => it.Text == "$48.00"));
        }
    }
}
