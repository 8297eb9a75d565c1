/*
 * Base for the page tests. It gives each instance its own MemoryStorage with a Cfg, Cart and
 * BookInfoService built on it, plus an alert recorder and fixed screen values. Helpers walk the
 * element tree below a page to find, type into, tap and press elements, and Until polls for
 * asynchronous results. xUnit builds a new instance for each test, so no test sees another's cart
 * or storage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Microsoft.Maui.Controls;
using Misalio.Core.Services;
using Misalio.Misalio.Model.Requests;
using Misalio.Model;
using Misalio.Tests.Core;
using Misalio.Views;
using Services;

namespace Misalio.Tests.Pages {
    // The app's parts a page needs, and what a person does to the page's own elements.
    public abstract class PageDriver {
        protected readonly MemoryStorage Storage = new MemoryStorage();
        protected readonly Cfg Cfg;
        protected readonly Cart Cart;
        protected readonly IBookInfoService Books;
        protected readonly TrackerComponent Tracker = new TrackerComponent(new CompositeAnalyticsService());
        protected readonly Alerts Alert = new Alerts();
        protected readonly IPlatformInfo Phone = new PhoneInsets();
        /// <summary>
        /// A unique address per instance, so SignedIn registers a new account each time.
        /// </summary>
        protected readonly string Email = Guid.NewGuid().ToString("N") + "@mail.example";

        protected PageDriver() {
            Cfg = new Cfg(Storage);
            // The Cart is built on the same Cfg, so both see the same stored values.
            Cart = new Cart(Cfg);
            Books = new BookInfoService(new MisalioApiService(), Storage);
        }

        /// <summary>
        /// Registers, logs in, then stores the session in this instance's Storage and returns it.
        /// </summary>
        protected async Task<Session> SignedIn() {
            await MisalioApi.Register(Email, "secret", null);
            var login = await MisalioApi.Login(Email, "secret");
            return await new SessionManager(Storage).UpdateSessionAsync(login.userId, login.token);
        }

        /// <summary>
        /// Only sets BindingContext; the page is never put in a window or navigation stack.
        /// </summary>
        protected static T Show<T>(T page, object viewModel) where T : Page {
            page.BindingContext = viewModel;
            return page;
        }

        /// <summary>
        /// Depth-first, parent before children; only ContentPage, Layout, ScrollView and
        /// ContentView are entered, and any other element is treated as a leaf.
        /// </summary>
        protected static IEnumerable<Element> Tree(Element element) {
            var kids = element switch {
                ContentPage page => new Element[] { page.Content },
                Layout layout => layout.Children.OfType<Element>().ToArray(),
                ScrollView scroll => new Element[] { scroll.Content },
                ContentView view => new Element[] { view.Content },
                _ => Array.Empty<Element>(),
            };
            // A null Content is skipped rather than walked.
            return kids.Where(it => it != null).SelectMany(Tree).Prepend(element);
        }

        /// <summary>
        /// Single throws on no match or on several, so the match must pick out exactly one element.
        /// </summary>
        protected static T Find<T>(Element root, Func<T, bool> match) where T : Element => Tree(root).OfType<T>().Single(match);

        protected static void Type(Page page, string label, string text) => Find<TextBox>(page, it => it.Label == label).Text = text;

        /// <summary>
        /// Fires the view's only TapGestureRecognizer; a view with none or several throws.
        /// </summary>
        protected static void Tap(View view) => view.GestureRecognizers.OfType<TapGestureRecognizer>().Single().SendTapped(view);

        protected static void Tap(Element root, string text) => Tap(Find<Label>(root, it => it.Text == text));

        /// <summary>
        /// Runs the button's Command directly, without checking whether the button is enabled.
        /// </summary>
        protected static void Press(Page page, string text) => Find<ButtonPrimary>(page, it => it.Text == text).Command.Execute(null);

        /// <summary>
        /// Up to 500 polls 20 ms apart (about 10 s) before it times out.
        /// </summary>
        protected static async Task Until(Func<bool> done) {
            for (var i = 0; !done(); i++) {
                if (i == 500)
                    throw new TimeoutException();
                await Task.Delay(20);
            }
        }

        // Until the n-th alert is shown; gives its "title: message".
        protected async Task<string> Alerted(int n) {
            // Waits for exactly n recorded messages, then gives the last of them.
            await Until(() => Alert.Messages.Count == n);
            return Alert.Messages[n - 1];
        }
    }

    public class Alerts : IAlertService {
        /// <summary>
        /// Each alert is recorded as "title: message"; the button labels are not kept.
        /// </summary>
        public readonly List<string> Messages = new List<string>();

        public Task DisplayAlert(string title, string message, string cancel) {
            Messages.Add(title + ": " + message);
            return Task.CompletedTask;
        }

        // What the person presses on a question: accept or cancel.
        public bool Accept;

        public Task<bool> DisplayAlert(string title, string message, string accept, string cancel) {
            Messages.Add(title + ": " + message);
            // Returns the Accept field, false unless a test sets it.
            return Task.FromResult(Accept);
        }
    }

    public class PhoneInsets : IPlatformInfo {
        /// <summary>
        /// Never emits, so the screen values below stay fixed for the whole test.
        /// </summary>
        public IObservable<IPlatformInfo> Changed => Observable.Never<IPlatformInfo>();
        public double SafeAreaInsetsLeft => 0;
        public double SafeAreaInsetsRight => 0;
        /// <summary>
        /// Only the top inset is nonzero, at 24; the screen is 360 by 640.
        /// </summary>
        public double SafeAreaInsetsTop => 24;
        public double SafeAreaInsetsBottom => 0;
        public double ScreenWidth => 360;
        public double ScreenHeight => 640;
        public string GetAppVersion() => "1.0";
        public string GetDeviceName() => "phone";
        public string GetSystemName() => "Android";
        public string GetAppInfo() => "";
    }
}
