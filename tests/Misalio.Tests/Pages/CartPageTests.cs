/*
 * Shows CartPage2 bound to a view model built on PageDriver's Cart, book service, tracker and
 * alert recorder. The tests change quantity and condition through the page's pickers, delete a row
 * and press Checkout. Prices come from the server, so each step polls vm.TotalPrice until it
 * matches the expected sum.
 */
using System.Linq;
using System.Threading.Tasks;
using Controls;
using Microsoft.Maui.Controls;
using Misalio.Core.Models;
using Misalio.Model;
using Misalio.Pages2;
using Misalio.Views;
using Xunit;

namespace Misalio.Tests.Pages {
    [Collection("MisalioServer")]
    public class CartPageTests : PageDriver {
        /// <summary>
        /// Counts calls to the checkout callback passed to the view model.
        /// </summary>
        private int _checkouts;

        private (CartPage2, CartPage2ViewModel) Open() {
            // Only the lambda that counts checkouts does anything; the other callbacks are empty.
            var vm = new CartPage2ViewModel(Tracker, Cart, Books, Alert, () => { }, () => _checkouts++, () => { }, () => { });
            return (Show(new CartPage2(Phone), vm), vm);
        }

        /// <summary>
        /// A book's row is the child of the ItemsControl's content layout whose
        /// CartPageItemViewModel has that ISBN13; Single throws if there is no such row or more
        /// than one.
        /// </summary>
        private static View Book(CartPage2 page, string isbn) =>
            ((Layout)Find<ItemsControl>(page, it => true).Content).Children.Cast<View>().Single(it => ((CartPageItemViewModel)it.BindingContext).ISBN13 == isbn);

        [Fact]
        public async Task QuantityConditionAndDeleteChangeTheTotals() {
            Cart.Add(new CartItem2("9780134685991", 1, ConditionTypes.Good, EditionTypes.UsEdition, true));
            Cart.Add(new CartItem2("9780132350884", 1, ConditionTypes.New, EditionTypes.UsEdition, true));
            var (page, vm) = Open();
            // 33.5 = 18.5 for one Good Effective Java + 15 for one New Clean Code.
            await Until(() => vm.TotalPrice == 33.5);

            var quantity = Find<QuantityPickerView>(Book(page, "9780134685991"), it => true);
            var quantityDialog = Find<PickerDialog>(page, it => it.Title == "Quantity");
            Tap(quantity);
            await Until(() => quantityDialog.IsVisible);
            // Four Good copies are 3 × 18.5 + 9.25 = 64.75, so with Clean Code the total is 79.75.
            quantityDialog.SelectItemAndHideCommand.Execute("4");
            await Until(() => vm.TotalPrice == 3 * 18.5 + 9.25 + 15);
            // The quantity choices run from 0, shown as Delete, up to 5.
            Assert.Equal(new[] { "0 (Delete)", "1", "2", "3", "4", "5" }, quantityDialog.Items);
            await Until(() => quantity.Text == "4");

            Find<PickerMiniButton>(Book(page, "9780132350884"), it => true).ShowDialogCommand.Execute(null);
            Find<PickerDialog>(page, it => it.Title == "Condition" && it.IsVisible).SelectItemAndHideCommand.Execute("Acceptable");
            // Clean Code in Acceptable condition is 8, so 64.75 + 8 = 72.75.
            await Until(() => vm.TotalPrice == 64.75 + 8);

            // Deleting Effective Java leaves only the 8 of Clean Code.
            Tap(Book(page, "9780134685991"), "Delete");
            await Until(() => vm.TotalPrice == 8);
            Assert.Equal("CartItem2(9780132350884, 1, Acceptable, UsEdition)", Cart.Items.Single().ToString());
            // The count text ends in ", " after the item count.
            Assert.Equal("1 item, ", vm.TotalCountStr);
        }

        [Fact]
        public async Task CheckoutChecksTheLimitAndTheMinimumFirst() {
            Cart.Add(new CartItem2("9780132350884", 1, ConditionTypes.Acceptable, EditionTypes.UsEdition, true));
            var (page, vm) = Open();
            var book = Cart.Items.Single();

            // One Acceptable copy totals 8, under the 10.00 minimum, so Checkout only alerts.
            Press(page, "Checkout");
            Assert.Equal("Keep scanning: Please note min total price is $10.00", await Alerted(1));
            // At 101 copies the order limit of 100 is hit; the alert title is empty, hence the
            // leading ": ", and the red alert label is shown.
            book.Quantity = 101;
            Press(page, "Checkout");
            Assert.StartsWith(": Order limit of 100 items reached.", await Alerted(2));
            await Until(() => Tree(page).OfType<Label>().Any(it => it.IsVisible && it.Text == vm.RedAlertStr));
            book.Quantity = 1;
            // One New copy is 15, above the minimum and within the limit, so Checkout goes on with
            // no third alert.
            book.Condition = ConditionTypes.New;
            Press(page, "Checkout");
            await Until(() => _checkouts == 1);
            Assert.Equal(2, Alert.Messages.Count);
        }
    }
}
