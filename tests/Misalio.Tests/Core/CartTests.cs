/*
 * Checks that Cart keeps its items in a Cfg over a shared MemoryStorage. Each Reload builds a new
 * Cfg and Cart on the same storage, so what a fresh Cart reads is what the earlier one saved. One
 * test runs adds, edits and removes and counts Changed events. The other seeds an old-format key
 * and expects it to be read, then deleted.
 */
using System.Linq;
using Misalio.Core.Models;
using Misalio.Model;
using Xunit;

namespace Misalio.Tests.Core {
    public class CartTests {
        private readonly MemoryStorage _storage = new MemoryStorage();

        /// <summary>
        /// A new Cfg and Cart on every call, but always on the same _storage, so each call acts
        /// like an app restart.
        /// </summary>
        private Cart Reload() => new Cart(new Cfg(_storage));

        [Fact]
        public void CartKeepsItsItemsAcrossRestarts() {
            var cart = Reload();
            var changes = 0;
            cart.Changed += () => changes++;

            cart.Add(new CartItem2("9780134685991", 1, ConditionTypes.New, EditionTypes.UsEdition, true));
            cart.Add(new CartItem2("9780132350884", 2, ConditionTypes.Good, EditionTypes.InternationalEdition, false));
            // The test expects three Changed events over this whole run of calls. The edits made
            // through Items[1] must still reach storage, as the reloaded cart shows.
            cart.Add(new CartItem2("9780134685991", 5, ConditionTypes.Acceptable, EditionTypes.UsEdition, false));
            cart.Items[1].Quantity = 3;
            cart.Items[1].Edition = EditionTypes.InstructorEdition;
            cart.Remove("9780134685991");
            cart.Remove("9780134685991");

            Assert.Equal(3, changes);
            // Quantity 3 and InstructorEdition were set through Items[1] and raised no counted
            // event, yet a fresh Cart sees both.
            Assert.Equal(new[] { "CartItem2(9780132350884, 3, Good, InstructorEdition)" }, Reload().Items.Select(it => it.ToString()));
            Assert.Equal(3, Reload().GetTotalQuantity());

            cart.Clear();
            Assert.Empty(Reload().Items);
        }

        [Fact]
        public void LegacyCartIsMigrated() {
            // Old-format JSON with numeric condition and edition; the expected string shows 1 read
            // as Good and 2 as InstructorEdition.
            _storage.SaveString("CartItem.All", "[{\"isbn13\":\"9780262033848\",\"quantity\":4,\"condition\":1,\"edition\":2}]");

            var cart = Reload();

            Assert.Equal("CartItem2(9780262033848, 4, Good, InstructorEdition)", cart.Items.Single().ToString());
            // MemoryStorage drops a key saved as null, so null here means the migration cleared
            // the old key.
            Assert.Null(_storage.LoadString("CartItem.All"));
            Assert.Equal(cart.Items.Single().ToString(), Reload().Items.Single().ToString());
        }
    }
}
