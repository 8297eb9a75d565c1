/*
 * Drives the account tab end to end against the shared test server. One test signs in first, then
 * walks the tab's web links, the change-password link, the review prompt and sign-out. The other
 * signs in through the Facebook web page, first with an expired token and then with a good one.
 * Both read the signed-in state back from the session kept in Storage.
 */
using System.Linq;
using System.Threading.Tasks;
using CalroVio.NewPages;
using Misalio.Pages2;
using Misalio.Views;
using Widgets.Browser;
using Widgets.Core;
using Xunit;

namespace Misalio.Tests.App {
    /// <summary>
    /// Tests in one xUnit collection do not run in parallel, so they do not overlap on the shared
    /// server and process-wide settings.
    /// </summary>
    [Collection("MisalioServer")]
    public class AccountTests : AppDriver {
        [Fact]
        public async Task AccountPageItemsReviewPromptAndSignOut() {
            await SignedIn();
            // Set before the app starts, so the review prompt can appear later, when Transaction
            // history is tapped.
            new ReviewFeatureController(Cfg, Tracker).AllowReview();
            await StartAtHome();
            TapIcon("tab_person_gray.png");
            // "Sign out" on screen shows that the account page belongs to a signed-in user.
            await Showing("Sign out");
            Assert.Contains($"Version [{MisalioApi.Host}] 1.0", Texts());

            // Each pair is a menu text and the type its web page must carry; for example, FAQ must
            // open a URL containing "type=UserGuide&", and the trailing & keeps a longer value
            // from matching.
            foreach (var (item, page) in new[] { ("FAQ", "UserGuide"), ("Contact us", "ContactUs"), ("Terms & conditions", "TermsAndConditions"), ("Privacy policy", "PrivacyPolicy") }) {
                Tap(item);
                var web = await Shown<WebPageWidget>();
                Assert.Contains($"type={page}&", web.Url);
                // Going back, then waiting for "Sign out", puts the account page on screen before
                // the next item is tapped.
                Page.SendBackButtonPressed();
                await Showing("Sign out");
            }

            Tap("Change password");
            // The page opens in the phone's browser, so only Phone.Opened records it.
            Assert.Contains("change_password", Device.Opened.Last());

            Tap("Transaction history");
            await Showing("Enjoying our App?");
            Tap(Widgets(Widget).OfType<ButtonWidget>().Last(it => it.Icon == Container.ImageRepository.GetImage("ui2.rate_star_grey.png")));
            Tap("Submit");
            // Polled, because the store page is opened after the prompt closes.
            await Until(() => Device.Opened.Last() == "market://details?id=com.misalio.misalio");
            await Showing("Sign out");

            Tap("Sign out");
            await Showing("Sign in");
            // A fresh SessionManager reads Storage again, so null proves the stored session was
            // removed.
            Assert.Null(new SessionManager(Storage).CurrentSession);
            Page.SendBackButtonPressed();
            await Shown<HomePageWidget>();
        }

        [Fact]
        public async Task FacebookWebPagesRedirectWithUserAndTokenSignsIn() {
            await MisalioApi.Register(Email, "secret", null);
            var login = await MisalioApi.Login(Email, "secret");
            Cfg.FirstRun = false;
            // Without Facebook's app, the container gets no Facebook service, so signing in goes
            // through a web page.
            Start(facebookApp: false);
            await Shown<HomePageWidget>();
            TapIcon("tab_person_gray.png");
            await Showing("Sign in");
            Tap("Sign in");

            var page = await Shown<LoginPage2>();
            Find<ButtonSecondary>(page, it => it.Text == "Sign in with Facebook").Command.Execute(null);
            var browser = Widgets(await Shown<WebPageWidget>()).OfType<BrowserWidget>().Single();
            // Hands the browser the redirect the server would send; an expired token must give an
            // alert and lead back to the login page.
            browser.CanNavigateToValue.Value($"https://{MisalioApi.Host}/api/user/token/retrieve?user={login.userId}&token=expired");
            Assert.Equal("Facebook Login: Session expired, please sign in again", await Alerted(1));

            page = await Shown<LoginPage2>();
            Find<ButtonSecondary>(page, it => it.Text == "Sign in with Facebook").Command.Execute(null);
            browser = Widgets(await Shown<WebPageWidget>()).OfType<BrowserWidget>().Single();
            browser.CanNavigateToValue.Value($"https://{MisalioApi.Host}/api/user/token/retrieve?user={login.userId}&token={login.token}");
            await Showing("Sign out");
            // The token the app stored must be the one the server gave at login.
            Assert.Equal(login.token, new SessionManager(Storage).CurrentSession!.Token);
        }
    }
}
