/*
 * Runs the real app in-process for the app tests. Start builds the service container, with one
 * Phone answering most platform services, and creates the app; the helpers then read its main
 * page. Shown waits for a page type and Showing for a text, both polling with Until and failing
 * with what is on screen. Tap, TapIcon, Type and Scan act on the visible widget tree, which
 * Widgets flattens from the host page's content. Pictures sizes images and text with no renderer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using CalroVio.NewPages;
using CalroVio.Pages;
using Controls;
using Microsoft.Maui.Controls;
using Misalio.Misalio.Model.Requests;
using Misalio.Resources;
using Misalio.Tests.Core;
using Misalio.Tests.Pages;
using Misalio.Views;
using QuaveRex;
using Services;
using Widgets.Camera;
using Widgets.Core;
using Widgets.Ext;

namespace Misalio.Tests.App {
    // Starts the app from `new App(container)` on the phone below, and does what a person does on its pages.
    public abstract class AppDriver : PageDriver {
        /// <summary>
        /// A single Phone object serves many of the container's services, so a test reads browsers
        /// opened, sounds, vibrations and quits from it afterwards.
        /// </summary>
        protected readonly Phone Device = new Phone();
        /// <summary>
        /// Application and Container are set by Start; the helpers that read them need Start to run
        /// first.
        /// </summary>
        protected QuaveRex.App Application = null!;
        protected TorlaToContainer Container = null!;

        // facebookApp: whether the phone has Facebook's app to sign in with.
        protected TorlaToContainer Start(bool facebookApp = true) {
            var images = new ImageRepository(new Pictures(), typeof(MisalioResourceAssemblyType).Assembly);
            var container = new TorlaToContainer(Alert, new CompositeAnalyticsService(), Device, Device, new MisalioApiService(), Device,
                Device, Device, Device, facebookApp ? Device : null!, Device, Phone, Device, Device, Device, Storage, Device, Device, images);
            Application = new QuaveRex.App(container);
            return Container = container;
        }

        protected async Task StartAtHome() {
            // Clearing FirstRun skips the tutorial, so home is the first page.
            Cfg.FirstRun = false;
            Start();
            await Shown<HomePageWidget>();
        }

        protected Page Page => Application.MainPage;


        /// <summary>
        /// The cast throws when the main page is not a WidgetsHostPage.
        /// </summary>
        protected AWidget Widget => ((WidgetsHostPage)Application.MainPage).ContentWidget;

        // A page shown again keeps its last view model until the storyboard hands it the new one.
        private object? _shownViewModel;

        /// <summary>
        /// For a Page, a matching type is not enough. Its binding context must be set, must differ
        /// from the one Shown saw last, and must have reached the whole tree. A page shown again
        /// after going back therefore counts only once its new view model arrives.
        /// </summary>
        protected async Task<T> Shown<T>() where T : class {
            T? found = null;
            try {
                // found is assigned inside the condition, so it holds the match when Until
                // returns.
                await Until(() => (found = (Application.MainPage is WidgetsHostPage host ? host.ContentWidget : (object)Application.MainPage) as T) != null
                    && (found is not Page page || page.BindingContext != null && page.BindingContext != _shownViewModel && Bound(page)));
                if (found is Page shown)
                    _shownViewModel = shown.BindingContext;
                // The storyboard hands a page its view model on its own thread: let it bind.
                await Task.Delay(100);
            }
            catch (TimeoutException) {
                // Rethrown with the page actually shown and every alert text, to show where the
                // app went instead.
                throw new TimeoutException($"{typeof(T).Name} is not shown but {Application.MainPage}; alerts: " + string.Join(" | ", Alert.Messages));
            }
            return found!;
        }

        // The page's view model has reached each of its elements but the items of a list.
        private static bool Bound(Page page) => Tree(page).Except(Tree(page).OfType<ItemsControl>().SelectMany(it => Tree(it.Content).Skip(1)))
            .All(it => it.BindingContext == page.BindingContext);

        // The widgets a person sees, parents first.
        protected static IEnumerable<AWidget> Widgets(AWidget? widget) => widget?.Visible != true ? Enumerable.Empty<AWidget>() : widget switch {
            ContainerWidget container => container.Widgets.SelectMany(Widgets).Prepend(widget),
            ScrollWidget scroll when scroll.Content != null => Widgets(scroll.Content).Prepend(widget),
            _ => new[] { widget },
        };

        /// <summary>
        /// Only visible text widgets, in parent-first order; text can be null.
        /// </summary>
        protected IEnumerable<string> Texts() => Widgets(Widget).OfType<TextWidget>().Select(it => it.Text);

        /// <summary>
        /// Every gesture gets a finger down at (1,1), then every gesture gets a finger up. Each
        /// loop runs over a copy, so a handler that changes the list does not disturb it.
        /// </summary>
        protected static void Tap(AWidget widget) {
            foreach (var it in widget.Gestures.ToList()) it.OnEvent(new FingerDownEvent(1, 1, 0));
            foreach (var it in widget.Gestures.ToList()) it.OnEvent(new FingerUpEvent(1, 1, 0));
        }

        // Taps where the text is: the innermost widget around it that reacts to a tap.
        protected void Tap(string text) => Tap(Widgets(Widget).Where(it => Widgets(it).OfType<TextWidget>().Any(t => t.Text == text)).Reverse()
            .Select(it => Widgets(it).LastOrDefault(w => w.Gestures.Count > 0)).First(it => it != null)!);

        /// <summary>
        /// Icons are compared with ==, so a button matches only when it holds the object GetImage
        /// returns. When several match, the last in tree order is tapped.
        /// </summary>
        protected void TapIcon(string image) => Tap(Widgets(Widget).OfType<ButtonWidget>().Last(it => it.Icon == Container.ImageRepository.GetImage(image)));

        /// <summary>
        /// Gives the only scanner on screen a 1280×720 frame, rotated 90, with no text blocks and
        /// one barcode; Single throws when there is no scanner or more than one.
        /// </summary>
        protected void Scan(string barcode) => Widgets(Widget).OfType<CameraScannerWidget>().Single().Frame =
            new FrameResult(new DetectorResult(1280, 720, new DetectorResult.TextBlock[0], new[] { new DetectorResult.Barcode(barcode, new Vector2[4]) }), 1280, 720, 90, (x, y) => default);

        /// <summary>
        /// Sets the text directly on the one text input, without keystrokes.
        /// </summary>
        protected void Type(string text) => Widgets(Widget).OfType<TextInputWidget>().Single().Text = text;

        /// <summary>
        /// Waits until any visible text contains the given text as a substring; texts that are null
        /// are skipped.
        /// </summary>
        protected async Task Showing(string text) {
            try {
                await Until(() => Application.MainPage is WidgetsHostPage && Texts().Any(it => it?.Contains(text) == true));
            }
            catch (TimeoutException) {
                // On timeout, the message lists every visible text, or none when the main page is
                // not a host page.
                throw new TimeoutException($"'{text}' is not on {Application.MainPage}: " + string.Join(" | ", Application.MainPage is WidgetsHostPage ? Texts() : new string[0]));
            }
        }
    }

    // The phone's services, as the platform would answer them; a test sets what a person does.
    public class Phone : IAppleSignInService, IAppLifecycleService, ICameraPermissionService, ICopyPasteService, ICryptographyService,
        IExternalAppService, IFacebookSdkService, IGoogleHelperService, IPushNotifications, IScreenOnService, ISoundService,
        ISystemActionsService, IVibrateService {
        /// <summary>
        /// Each URI passed to OpenBrowser, plus "settings" when the system settings are opened, in
        /// order.
        /// </summary>
        public readonly List<string> Opened = new List<string>();
        public readonly List<string> Sounds = new List<string>();
        /// <summary>
        /// Tests push messages here; ObserveNotification returns it whatever withLastStored is.
        /// </summary>
        public readonly Subject<Dictionary<string, string>> Notifications = new Subject<Dictionary<string, string>>();
        public bool Quitted;
        public int Vibrations;

        public bool IsAvailable => false;
        public Task<AppleAccount> SignInAsync() => Task.FromResult<AppleAccount>(null!);
        public bool Resumed => true;
        public event Action? ResumedChanged;
        public PermissionState PermissionState => PermissionState.Granted;
        public IObservable<PermissionState> ObservePermissionState() => Observable.Return(PermissionState.Granted);
        public Task RequestAccess() => Task.CompletedTask;
        public string? Text { get; set; }
        public void OpenBrowser(string uri) => Opened.Add(uri);
        public Task<FacebookUserProfile> Login() => Task.FromResult<FacebookUserProfile>(null!);
        public Task Logout() => Task.CompletedTask;
        public Task<GoogleHelperUserProfile> GetProfile() => Task.FromResult<GoogleHelperUserProfile>(null!);
        public string? Token => "push-token";
        public bool CanRequestPermissions => false;
        public void RequestPermissions() { }
        public IObservable<Dictionary<string, string>> ObserveNotification(bool withLastStored) => Notifications;
        public bool KeepScreenOn { get; set; }
        public void PlaySound(string name) => Sounds.Add(name);
        public void Quit() => Quitted = true;
        public void OpenSystemSettingsApp() => Opened.Add("settings");
        public void ClearCookies() { }
        /// <summary>
        /// Each CompleteSuccess call counts one vibration.
        /// </summary>
        public void CompleteSuccess() => Vibrations++;
    }

    // Images keep their PNG size; a text is half its size wide a letter.
    public class Pictures : IImageFactory, IFont {
        private record Picture(int PixelWidth, int PixelHeight) : IImage;

        /// <summary>
        /// In a PNG, the IHDR width sits big-endian at bytes 16–19 and the height at 20–23. For
        /// example, bytes 00 00 01 00 give 256. ReadExactly throws on a stream shorter than 24
        /// bytes.
        /// </summary>
        public IImage? FromStream(Stream stream) {
            var header = new byte[24];
            stream.ReadExactly(header);
            return new Picture(header[16] << 24 | header[17] << 16 | header[18] << 8 | header[19], header[20] << 24 | header[21] << 16 | header[22] << 8 | header[23]);
        }

        /// <summary>
        /// A size-20 text "Ann" measures (3 × 20 / 2, 20 × 1.2) = (30, 24).
        /// </summary>
        public (float width, float height) MeasureText(string text, float size) => (text.Length * size / 2, size * 1.2f);
        public IFont GetDefaultFont() => this;
        public IFont LoadFont(Stream stream) => this;
        public IFont LoadFontByName(string name) => this;
        public IImage FromVisualUnits(int pixelWidth, int pixelHeight, double dpi, IEnumerable<AVisualUnit> units) => new Picture(pixelWidth, pixelHeight);
        public ImagePixels LoadImagePixels(Stream stream) => new ImagePixels();
        public bool SaveImage(IImage image, Stream stream) => false;
        public bool SaveImagePixels(ImagePixels image, Stream stream) => false;
    }
}
