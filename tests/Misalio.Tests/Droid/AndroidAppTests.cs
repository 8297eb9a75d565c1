/*
 * End-to-end tests of the Android app, built on DroidDriver: each test starts MainApplication and
 * MainActivity and works the real views against the local server. They cover start-up wiring, the
 * account page, typing and scanning ISBNs, push messages, saved run counts, the exit question and
 * the widget renderer on its own.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Media;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using CalroVio.NewPages;
using CalroVio.Pages;
using Firebase.Messaging;
using Microsoft.Maui;
using Misalio.Pages2;
using Misalio.Storyboards;
using PhoneCamera;
using Services;
using Widgets.Browser;
using Widgets.Browser.Droid;
using Widgets.Core;
using Widgets.Droid;
using Widgets.Maui.Controls;
using Xunit;

namespace Misalio.Tests.Droid {
    public class AndroidAppTests : DroidDriver {
        [Fact]
        public async Task TheStartMakesTheServicesTheAppAndItsFirstPage() {
            Start();
            Assert.IsType<QuaveRex.App>(Microsoft.Maui.Controls.Application.Current);
            // The MAUI handler factory from the app's services must map WidgetsHostControl to
            // WidgetsHostControlHandler.
            var handlers = (IMauiHandlersFactory)Application.Services!.GetService(typeof(IMauiHandlersFactory))!;
            Assert.IsType<WidgetsHostControlHandler>(handlers.GetHandler(typeof(WidgetsHostControl)));
            // The activity service must hold the activity that was just started.
            Assert.Same(Activity, AndroidActivityService.Instance.Activity);
            Assert.Equal(MisalioDevice.PlatformId.GooglePlay, MisalioDevice.RuntimePlatform);
            // The first page is the tutorial on a first run and Home otherwise, so either is
            // accepted.
            await Until(() => Widget is TutorialPageWidget or HomePageWidget);
            var content = (FrameLayout)Activity.Window!.FindViewById(Android.Resource.Id.Content)!;
            // The content frame's first child is a RootWidgetView whose widget content is the
            // current page widget.
            Assert.Same(Widget, Assert.IsType<RootWidgetView>(content.GetChildAt(0)).Widget.Content);
        }

        [Fact]
        public async Task TappingTheAccountTabOnHomeOpensTheAccountPage() {
            await Home();
            TapAccountTab();
            await Shown<MyAccountPageWidget>();
            await Showing("My account", "FAQ");
            // Waiting for LOADING to go ensures the FAQ tap hits the loaded page.
            await Until(() => !Texts().Contains("LOADING"));

            // A page that asks for a password the app doesn't have is cancelled.
            Tap("FAQ");
            await Shown<WebPageWidget>();
            var browser = Views().Select(it => it.View).OfType<BrowserView.Droid.BrowserView>().Single();
            // The WebView is the BrowserView's first child; the request uses MisalioApi's host
            // with realm "Misalio".
            Assert.True(((WebView)browser.GetChildAt(0)!).ReceiveHttpAuthRequest(MisalioApi.Host, "Misalio").Cancelled);
        }

        [Fact]
        public async Task SignOutOnTheAccountPageOfASignedInUser() {
            // A fresh address each run, so Register creates a new account on the server.
            var email = Guid.NewGuid().ToString("N") + "@mail.example";
            await MisalioApi.Register(email, "secret", null);
            var login = await MisalioApi.Login(email, "secret");
            // The session is saved to the app's Storage before Home, so the app starts signed in.
            await new SessionManager(new Storage()).UpdateSessionAsync(login.userId, login.token);
            await Home();
            TapAccountTab();
            await Showing("Sign out");
            await Until(() => !Texts().Contains("LOADING"));
            Tap("Sign out");
            await Showing("Sign in");
        }

        [Fact]
        public async Task AnIsbnTypedInTheFieldIsQuoted() {
            await Home();
            Tap(view => view is EditText);
            // A key event carrying a string types "9780132350884" into the field that the tap
            // focused.
            Activity.DispatchKeyEvent(new KeyEvent(0, "9780132350884", 0, KeyEventFlags.SoftKeyboard));
            await Showing("Clean Code", "$15.00");

            // One press of Enter, down and up, accepts the edit once.
            var field = (IWidgetView)Views().Select(it => it.View).OfType<EditText>().Single();
            var accepted = 0;
            ((TextInputWidget)field.Widget!).EditAccepted.Add(() => accepted++);
            field.AndroidView.DispatchKeyEvent(new KeyEvent(KeyEventActions.Down, Keycode.Enter));
            field.AndroidView.DispatchKeyEvent(new KeyEvent(KeyEventActions.Up, Keycode.Enter));
            Assert.Equal(1, accepted);
        }

        [Fact]
        public void TheRendererLoadsABrowsersHtmlOverItsUrlAndGivesBackTheViewsOfARemovedScroll() {
            // Uses a ViewFactory on a plain Activity, apart from the running app, with only the
            // browser module registered.
            var factory = new ViewFactory(new Activity());
            BrowserWidgetModule.Register(factory);
            var browser = (BrowserView.Droid.BrowserView)factory.GetView(new BrowserWidget { Url = "https://store.example/faq", Html = "<p>FAQ</p>" }).AndroidView;
            // With both set, the Html is what the WebView loads, not the Url.
            Assert.Equal("<p>FAQ</p>", ((WebView)browser.GetChildAt(0)!).LoadedData);

            var text = new TextWidget();
            var list = new ContainerWidget { Widgets = new ScrollWidget { Content = text } };
            // The container's view holds the scroll view first; the scroll's first child holds the
            // text's view.
            var scroll = (ViewGroup)((ViewGroup)factory.GetView(list).AndroidView).GetChildAt(0)!;
            var textView = (IWidgetView)((ViewGroup)scroll.GetChildAt(0)!).GetChildAt(0)!;
            Assert.Same(text, textView.Widget);
            // Replacing the list's widgets removes the scroll, and the text view is then left with
            // no widget.
            list.Widgets = ImmutableList<AWidget>.Empty;
            Assert.Null(textView.Widget);
        }

        [Fact]
        public async Task ABarcodeTheCameraSeesIsQuoted() {
            await Home();
            // A 1280×720 frame at rotation 90 carrying one barcode value; the test requires
            // DeliverFrame to return true.
            Assert.True(ScannerCamera.DeliverFrame(new ScannerFrame(1280, 720, 90, new[] { "9780134685991" }, new string[0])));
            await Showing("Effective Java", "$24.00");

            // The next sound lets the player before it go.
            var sound = MediaPlayer.LastStarted!;
            Assert.True(ScannerCamera.DeliverFrame(new ScannerFrame(1280, 720, 90, new[] { "9780201616224" }, new string[0])));
            // Polls until a different player has started, then checks that the earlier one was
            // released.
            await Until(() => MediaPlayer.LastStarted != sound);
            Assert.True(sound.IsReleased);
        }

        [Fact]
        public async Task ABarcodeIsQuotedOnTheHomePromoPushesLeadTo() {
            await Home();
            // Firebase hands pushes on on its own threads; each shows a new Home page, and the one before is let go, often after the new one has started the camera.
            for (var i = 0; i < 5; i++) {
                // The current page is kept so its ContentWidget can be watched for release.
                var home = (WidgetsHostPage)Page;
                await Task.Run(() => FirebaseMessagingService.DeliverMessage(new RemoteMessage.Builder("me").AddData("push_notification_action", "apply_promo").AddData("promo_code", "SPRING10").Build()));
                // A null ContentWidget shows the old Home page has been let go.
                await Until(() => home.ContentWidget == null);
                await Shown<HomePageWidget>();
                // The camera must still be running after each swap, even when the old page is let
                // go after the new one started it.
                Assert.True(ScannerCamera.IsRunning);
            }
            Assert.True(ScannerCamera.DeliverFrame(new ScannerFrame(1280, 720, 90, new[] { "9780262033848" }, new string[0])));
            await Showing("Introduction to Algorithms", "$41.00");
        }

        [Fact]
        public async Task TheStorageKeepsWhatTheAppWroteForANewStorage() {
            // Read through a new Storage before start; starting the app must raise RunNumber by
            // one, and another new Storage must see that.
            var runs = new Cfg(new Storage()).RunNumber;
            await Home();
            Assert.Equal(runs + 1, new Cfg(new Storage()).RunNumber);
        }

        [Fact]
        public async Task YesOnTheExitQuestionLeavesTheApp() {
            await Home();
            // Back on Home asks whether to exit rather than leaving at once.
            Activity.DispatchKeyEvent(new KeyEvent(KeyEventActions.Down, Keycode.Back));
            await Until(() => AlertDialog.LastShown is { IsShowing: true } dialog && ((TextView)dialog.FindViewById(Android.Resource.Id.Message)!).Text == "Do you want to exit?");
            // Pressing the positive button must finish the activity.
            AlertDialog.LastShown!.GetButton((int)DialogButtonType.Positive)!.PerformClick();
            Assert.True(Activity.IsFinishing);
        }

        [Fact]
        public async Task AReviewPushOpensTheReviewPage() {
            await Home();
            // Delivered on the test thread here; the review push must open the review page.
            FirebaseMessagingService.DeliverMessage(new RemoteMessage.Builder("me").AddData("push_notification_action", "open_review").Build());
            await Shown<ReviewPageWidget>();
        }
    }
}
