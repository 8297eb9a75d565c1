/*
 * Checks the home page's book lookup by camera and by typed ISBN, the message for each bad,
 * refused or unknown number, the no-connection panel and the prompt before quitting. Each test
 * starts the app at home against the test server. Results are read from visible texts, the cart,
 * and the sounds, vibrations and quit flag the Phone records.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Misalio.Core.Models;
using Misalio.Model;
using Misalio.Tests.Core;
using Widgets.Core;
using Xunit;

namespace Misalio.Tests.App {
    [Collection("MisalioServer")]
    public class HomeTests : AppDriver {
        [Fact]
        public async Task ScannedBookIsQuotedConfirmedAndCounted() {
            // With auto-add off, a scan shows a quote with an Add to cart button.
            Cfg.Camera_AutoAddToCart = false;
            await StartAtHome();
            Scan("9780134685991");
            await Showing("You earn $24.00");
            Assert.Contains("Effective Java", Texts());
            Assert.Contains("0134685997", Texts());
            // A quoted book gives one vibration and exactly one sound.
            Assert.Equal((1, "complete3.wav"), (Device.Vibrations, Device.Sounds.Single()));

            Tap("Add to cart");
            await Showing("$24.00");
            Assert.Equal("9780134685991", Container.Cart.Items.Single().ISBN13);
        }

        [Fact]
        public async Task TypedIsbnsAndTheirMessages() {
            await StartAtHome();
            Type("12345");
            TapIcon("search.png");
            await Showing("Should be 10 or 13 digits");
            // After the first search, typing alone is enough for each later message to appear.
            Type("9780134685990");
            await Showing("Wrong ISBN");
            Type("978-0201616224");
            await Showing("Sorry, not currently buying");
            // The hyphen is removed, so the input keeps only the 13 digits.
            Assert.Equal("9780201616224", Widgets(Widget).OfType<TextInputWidget>().Single().Text);
            Type("9780306406157");
            await Showing("Book not found");

            // With the book already in the cart, typing its ten-digit number must show "Already
            // added".
            Container.Cart.Add(new CartItem2("9780132350884", 1, ConditionTypes.New, EditionTypes.UsEdition, true));
            Type("0132350882");
            await Showing("Already added");

            Type("");
            // Taps keypad keys: "978" and then "X" append to the empty input.
            Tap("978");
            Tap("X");
            Assert.Equal("978X", Widgets(Widget).OfType<TextInputWidget>().Single().Text);
        }

        [Fact]
        public async Task NoConnectionShowsTheNoInternetPanel() {
            var url = Environment.GetEnvironmentVariable("MISALIO_API_URL");
            await StartAtHome();
            // Pointed at a free local port after start, so the next lookup finds no server. The
            // finally block restores the process-wide variable even when the test fails.
            Environment.SetEnvironmentVariable("MISALIO_API_URL", "http://127.0.0.1:" + ServerFixture.FreePort());
            try {
                Type("9780262033848");
                await Showing("connection available");
            }
            finally {
                Environment.SetEnvironmentVariable("MISALIO_API_URL", url);
            }
        }

        [Fact]
        public async Task AutoAddPutsAScannedBookStraightIntoTheCart() {
            await StartAtHome();
            Scan("9780262033848");
            await Showing("Added to cart");
            Assert.DoesNotContain("Add to cart", Texts());
            Assert.Equal("9780262033848", Container.Cart.Items.Single().ISBN13);
            // A second scan of the same book within 200 ms leaves the vibration count at one.
            Scan("9780262033848");
            await Task.Delay(200);
            Assert.Equal(1, Device.Vibrations);
            Tap("Auto add to cart");
            Assert.False(Cfg.Camera_AutoAddToCart);
        }

        [Fact]
        public async Task BackAsksBeforeQuitting() {
            await StartAtHome();
            Page.SendBackButtonPressed();
            // The first back press only asks; the alert is not accepted yet, so the app keeps
            // running.
            Assert.Equal(": Do you want to exit?", await Alerted(1));
            Assert.False(Device.Quitted);
            Alert.Accept = true;
            Page.SendBackButtonPressed();
            await Until(() => Device.Quitted);
        }
    }
}
