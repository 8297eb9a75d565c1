/*
 * Sends push messages through the Phone's Notifications subject and checks where each action
 * leads: a promo code is stored, a URL is opened, a review page is shown, and an unknown action
 * leaves home in place.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using CalroVio.NewPages;
using Xunit;

namespace Misalio.Tests.App {
    [Collection("MisalioServer")]
    public class NotificationTests : AppDriver {
        /// <summary>
        /// Keys given twice keep the later value. Notify returns only once the host page holds a
        /// different content widget, so home built anew still counts.
        /// </summary>
        private async Task Notify(params (string key, string value)[] data) {
            var home = Widget;
            var message = new Dictionary<string, string>();
            foreach (var (key, value) in data)
                message[key] = value;
            Device.Notifications.OnNext(message);
            await Until(() => Page is CalroVio.Pages.WidgetsHostPage && Widget != null && Widget != home);
        }

        [Fact]
        public async Task EachNotificationActionLeadsWhereItSays() {
            await StartAtHome();

            await Notify(("push_notification_action", "apply_promo"), ("promo_code", "SPRING10"), ("promo_title", "Spring"), ("promo_body", "+10%"));
            Assert.IsType<HomePageWidget>(Widget);
            Assert.Equal("SPRING10", Cfg.SharedBonusCode);

            await Notify(("push_notification_action", "open_url"), ("url", "https://store.example/sale"));
            Assert.IsType<HomePageWidget>(Widget);
            Assert.Equal("https://store.example/sale", Device.Opened[0]);

            await Notify(("push_notification_action", "open_review"), ("review_text", "How was it?"));
            await Shown<ReviewPageWidget>();
            Tap("Not now");
            await Shown<HomePageWidget>();

            await Notify(("push_notification_action", "something_else"));
            Assert.IsType<HomePageWidget>(Widget);
        }
    }
}
