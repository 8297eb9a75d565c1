using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android;
using Android.App;
using Android.Content.PM;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using CalroVio.NewPages;
using CalroVio.Pages;
using QuaveRex;
using Widgets.Core;
using Xunit;

namespace Misalio.Tests.Droid {
    // Starts the app as Android does (MainApplication, then MainActivity) and does on the screen what a person does.
    [Collection("MisalioServer")]
    public abstract class DroidDriver {
        protected readonly Instrumentation Lifecycle = new Instrumentation();
        protected MainApplication Application = null!;
        protected MainActivity Activity = null!;

        protected void Start() {
            // Camera permission is granted before start, so the scanner starts without a prompt.
            PackageManager.GrantedPermissions.Add(Manifest.Permission.Camera);
            Application = new MainApplication(IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
            // Same order as Android: the application is created, then the activity is created,
            // started and resumed.
            Lifecycle.CallApplicationOnCreate(Application);
            Activity = new MainActivity();
            Lifecycle.CallActivityOnCreate(Activity, null);
            Lifecycle.CallActivityOnStart(Activity);
            Lifecycle.CallActivityOnResume(Activity);
        }

        // Home, past the tutorial when this is the phone's first run.
        protected async Task Home() {
            Start();
            await Until(() => Widget is HomePageWidget || Texts().Contains("Skip"));
            if (Widget is TutorialPageWidget)
                Tap("Skip");
            await Shown<HomePageWidget>();
        }

        protected static Microsoft.Maui.Controls.Page Page => Microsoft.Maui.Controls.Application.Current.MainPage;

        protected AWidget? Widget => (Page as WidgetsHostPage)?.ContentWidget;

        // The page's controller has taken it: it answers the back key.
        private protected async Task<T> Shown<T>() where T : AWidget {
            // Waiting for the widget type alone is too early. BackPressedCommand is set once the
            // controller has taken the page.
            await Until(() => Widget is T && ((WidgetsHostPage)Page).BackPressedCommand != null);
            return (T)Widget!;
        }

        // The views on the screen, top-most last, with where they are on it.
        protected IEnumerable<(View View, float X, float Y)> Views(View? view = null, float x = 0, float y = 0) {
            view ??= Activity.Window!.DecorView;
            (x, y) = (x + view.GetX(), y + view.GetY());
            // The screen is 720 by 1280. Hidden views and views wholly off it are skipped, with
            // their children.
            if (view.Visibility != ViewStates.Visible || x >= 720 || y >= 1280 || x + view.Width <= 0 || y + view.Height <= 0)
                return Enumerable.Empty<(View, float, float)>();
            if (view is not ViewGroup group)
                return new[] { (view, x, y) };
            return Enumerable.Range(0, group.ChildCount).Select(group.GetChildAt).OfType<View>()
                .SelectMany(it => Views(it, x, y - group.ScrollY)).Prepend((view, x, y));
        }

        protected IEnumerable<string> Texts() => Views().Select(it => (it.View as TextView)?.Text).OfType<string>();

        // A finger down and up at the middle of the top-most view that matches.
        protected void Tap(Func<View, bool> match) {
            // Last picks the top-most match; none throws.
            var (view, x, y) = Views().Last(it => match(it.View));
            Tap(x + view.Width / 2, y + view.Height / 2);
        }

        protected void Tap(string text) => Tap(view => (view as TextView)?.Text == text);

        // In pixels on the screen.
        protected void Tap(float x, float y) {
            foreach (var action in new[] { MotionEventActions.Down, MotionEventActions.Up })
                Activity.Window!.DecorView.DispatchTouchEvent(MotionEvent.Obtain(0, 0, action, x, y, MetaKeyStates.None));
        }

        // The account tab, at the right of Home's bottom menu.
        protected void TapAccountTab() => Tap(600, 1230);

        /// <summary>
        /// Every text must be on screen, in any order; other texts may be there too.
        /// </summary>
        protected Task Showing(params string[] texts) => Until(() => !texts.Except(Texts()).Any());

        protected static async Task Until(Func<bool> done) {
            // Polls every 20 ms and throws after 500 waits, about 10 s.
            for (var i = 0; !done(); i++)
                await (i < 500 ? Task.Delay(20) : throw new TimeoutException());
        }
    }
}
