using System.Linq;
using System.Threading.Tasks;
using CalroVio.NewPages;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Misalio.Pages2;
using Misalio.Views;
using Xunit;

namespace Misalio.Tests.App {
    [Collection("MisalioServer")]
    public class CheckoutFlowTests : AppDriver {
        [Fact]
        public async Task CartThroughSignInAndThreeStepsToTheThankYouPage() {
            await MisalioApi.Register(Email, "secret", null);
            await StartAtHome();
            Scan("9780134685991");
            await Showing("Added to cart");
            TapIcon("tab_cart_gray.png");

            var cart = await Shown<CartPage2>();
            await Until(() => Tree(cart).OfType<Label>().Any(it => it.Text == "Effective Java"));
            Tap(cart, "Condition guide");
            Assert.Contains("<h2>Like New</h2>", (await Shown<WebPageWidget>()).Html);
            Page.SendBackButtonPressed();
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
            Tap(step3, " I agree to the ");
            Press(step3, "Sell books");

            await Showing("confirmed, follow the steps below");
            Assert.Empty(Container.Cart.Items);
            Page.SendBackButtonPressed();
            await Shown<HomePageWidget>();
        }
    }
}
