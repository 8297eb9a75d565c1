/*
 * Drives the app's screen flow. A base storyboard calls these overrides for each state, and each
 * override shows a page or does background work, then reports its outcome by calling one of the
 * CompleteWith methods on the state object it was given. Pages are shown in two ways: View reuses
 * one cached page per page type and swaps its binding context, while ShowPageAsync builds a fresh
 * WidgetsHostPage that a page controller drives. Google, Apple and Facebook sign-in turn a
 * provider identity into a Session through MisalioApi and store it through SessionManager, and
 * IsUserCompletedImpl then validates the user into CheckoutParams. Checkout and thank-you data are
 * kept in fields, so SaveCheckoutParams must run before the checkout steps, Checkout and
 * WebChangePaypal, and SaveThankYouParams must run before ThankYou.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Misalio.Core.Services;
using Misalio.Messages;
using Misalio.Model;
using Misalio.Pages2;
using Misalio.Pages2.Checkout;
using CalroVio;
using CalroVio.NewPages;
using CalroVio.Pages;
using Microsoft.Maui.Controls;
using Services;
using Utils;
using MisalioDevice = Services.MisalioDevice;
using Cfg = Misalio.Cfg;


namespace Misalio.Storyboards
{
    class MainStoryboard2 : MainStoryboardTemplate2
    {
        static readonly Logger Log = CalroVioLoggerBuilder.Get();

        /// <summary>
        /// Holds one page per page type, used only by View. A second visit to the same page type
        /// reuses the stored instance instead of constructing a new page.
        /// </summary>
        readonly Dictionary<Type, Page> _pagesCache = new Dictionary<Type, Page>();

        /// <summary>
        /// Callback from the host that installs a page as the app's main page. Both View and the
        /// MainPage property go through it.
        /// </summary>
        readonly Action<Page> _mainPageSetter;

        readonly IAlertService _alertService;
        readonly IPlatformInfo _platformInfo;
        readonly ISystemActionsService _systemActionsService;
        readonly IGoogleHelperService _googleHelperService;
        readonly IAppleSignInService _appleSignInService;
        readonly IPushNotifications _pushNotifications;
        readonly IExternalAppService _externalAppService;
        readonly Cfg _cfg;
        readonly ICart _cart;
        readonly IBookInfoService _bookInfoService;
        readonly TrackerComponent _eventTracker;
        readonly TorlaToContainer _servicesContainer;
        readonly SessionManager _sessionManager;
        readonly ReviewFeatureController _review;

        readonly MisalioTheme _theme = new MisalioTheme();

        /// <summary>
        /// Set only by SaveCheckoutParams. The checkout steps, Checkout, OrderDetails callers and
        /// WebChangePaypal read it without a null check, so it must be saved before any of them
        /// run.
        /// </summary>
        CheckoutParams _checkoutParams;

        /// <summary>
        /// Set by SaveThankYouParams and reset by ClearThankYouParams. ThankYou closes at once when
        /// this is null.
        /// </summary>
        ThankYouParams _thankYouParams;

        /// <summary>
        /// Write-only shortcut so ShowPageAsync can assign a page the same way View does through
        /// _mainPageSetter.
        /// </summary>
        Page MainPage { set => _mainPageSetter(value); }

        /// <summary>
        /// Stores the injected services and builds the tracker, a SessionManager over the
        /// container's storage, and the review controller on top of the config and tracker. Each
        /// construction records a session start.
        /// </summary>
        public MainStoryboard2(
            ICameraPermissionService cameraPermissionService,
            IAlertService alertService,
            IPlatformInfo platformInfo,
            ISystemActionsService systemActionsService,
            IGoogleHelperService googleHelperService,
            IAppleSignInService appleSignInService,
            IPushNotifications pushNotifications,
            IAnalyticsService analytics,
            IExternalAppService externalAppService,
            Cfg cfg,
            ICart cart,
            IBookInfoService bookInfoService,
            TorlaToContainer servicesContainer,
            Action<Page> mainPageSetter)
        {
            _alertService = alertService;
            _platformInfo = platformInfo;
            _systemActionsService = systemActionsService;
            _googleHelperService = googleHelperService;
            _appleSignInService = appleSignInService;
            _pushNotifications = pushNotifications;
            _externalAppService = externalAppService;
            _cfg = cfg;
            _cart = cart;
            _bookInfoService = bookInfoService;
            _servicesContainer = servicesContainer;
            _mainPageSetter = mainPageSetter;
            _eventTracker = new TrackerComponent(analytics);
            _sessionManager = new SessionManager(_servicesContainer.Storage);
            _review = new ReviewFeatureController(_cfg, _eventTracker);

            _eventTracker.TrackEvent("sessionStarted");

            // FirstRun is still true here on a first launch because IsFirstStart clears it only
            // later. That is why firstSession can be tracked from the constructor.
            if (_cfg.FirstRun)
            {
                _eventTracker.TrackEvent("firstSession");
            }
        }

        /// <summary>
        /// Looks up the page by T and calls createFunc only when no page of that type is cached.
        /// For example, opening CheckoutStep1 twice builds one CheckoutStep1Page and then rebinds
        /// it to the second view model. The page is installed as the main page before its binding
        /// context is replaced.
        /// </summary>
        void View<T>(object bindingContext, Func<T> createFunc) where T : Page
        {
            if (!_pagesCache.TryGetValue(typeof(T), out var page))
            {
                _pagesCache[typeof(T)] = page = createFunc();
            }

            _mainPageSetter(page);

            // The binding context is replaced on every call. A reused page therefore always talks
            // to the newest view model and its state callbacks, not the ones from an earlier
            // visit.
            page.BindingContext = bindingContext;
        }

        /// <summary>
        /// Book preloading is started and not awaited, so the first-start answer is not delayed by
        /// it. RunNumber grows by one on every start. The first launch flips FirstRun to false, so
        /// every later launch answers No.
        /// </summary>
        protected override void IsFirstStart(IsFirstStartState state)
        {
            new PreloadBooksComponent(_cart, _bookInfoService).StartAsync();

            _cfg.RunNumber = _cfg.RunNumber + 1;
            if (_cfg.FirstRun)
            {
                _cfg.FirstRun = false;
                state.CompleteWithYes();
            }
            else
            {
                state.CompleteWithNo();
            }

            // Referrer tracking runs after the state has been completed. Any failure while reading
            // MarketRef or tracking is only logged.
            try
            {
                string marketRef = _cfg.MarketRef;
                if (marketRef != null)
                {
                    _eventTracker.TrackEvent("INSTALL_REFERRER", "INSTALL_REFERRER", marketRef);
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        /// <summary>
        /// The first-run tutorial and the replayed tutorial use the same controller and page.
        /// </summary>
        protected override void FirstTutorial(TutorialState state) => Tutorial(state);

        protected override void Tutorial(TutorialState state)
        {
            ShowPage(new TutorialPageController(_servicesContainer.ImageRepository, _eventTracker), c => c.RunAsync(state));
        }

        /// <summary>
        /// Tracks the open event and then awaits the account page controller until its run for this
        /// state finishes.
        /// </summary>
        protected override async void ProfileTab(ProfileTabState state)
        {
            _eventTracker.TrackEvent("MyAccountOpened");

            await ShowPageAsync(new MyAccountPageController(_servicesContainer, _sessionManager, _eventTracker), c => c.RunAsync(state));
        }

        /// <summary>
        /// Shows a web page titled by the caller. closeAction is handed to the controller's
        /// RunAsync as the way to leave the page.
        /// </summary>
        void ShowWebPage(string title, string url, Action closeAction)
        {
            ShowPage(new WebPageController(title, _servicesContainer, url), c => c.RunAsync(closeAction));
        }

        /// <summary>
        /// Fire-and-forget wrapper for synchronous overrides. It starts ShowPageAsync without
        /// making the caller wait.
        /// </summary>
        async void ShowPage<TController>(TController controller, Func<TController, Task> runAsync)
            where TController : DefaultPageControllerBase => await ShowPageAsync(controller, runAsync);

        /// <summary>
        /// Unlike View, this builds a new host page on every call and never caches it. The page is
        /// installed first so PreRunAsync can prepare it, then runAsync is awaited until the
        /// controller finishes, then PostRunAsync runs, and only after that is the page popped from
        /// its navigation stack.
        /// </summary>
        async Task ShowPageAsync<TController>(TController controller, Func<TController, Task> runAsync)
            where TController : DefaultPageControllerBase
        {
#pragma warning disable CS0618
            var page = new WidgetsHostPage();
#pragma warning restore CS0618

            MainPage = page;

            await controller.PreRunAsync(page);
            await runAsync(controller);
            await controller.PostRunAsync(page);

            await page.Navigation.PopAsync();
        }

        protected override void WebUserGuide(WebUserGuideState state)
        {
            // Each static web page URL is built from MisalioApi.Host plus a page type and the
            // is_mobile_app flag.
            ShowWebPage("User guide", $"https://{MisalioApi.Host}/api/page?type=UserGuide&is_mobile_app=true", state.CompleteWithClose);
        }

        protected override void WebPrivacyPolicy(WebPrivacyPolicyState state)
        {
            ShowWebPage("Privacy policy", $"https://{MisalioApi.Host}/api/page?type=PrivacyPolicy&is_mobile_app=true", state.CompleteWithClose);
        }

        /// <summary>
        /// The bad-review path reuses the ordinary contacts page.
        /// </summary>
        protected override void BadReviewWebContacts(WebContactsState state) => WebContacts(state);

        protected override void WebContacts(WebContactsState state)
        {
            ShowWebPage("Contacts", $"https://{MisalioApi.Host}/api/page?type=ContactUs&is_mobile_app=true", state.CompleteWithClose);
        }

        /// <summary>
        /// Builds the orders URL through SessionManager so the web page opens with the signed-in
        /// user's authorization. Good and bad reviews from the extension complete the state with
        /// their own outcomes, while closing the page completes it with Close.
        /// </summary>
        protected override async void WebTransactionsHistory(WebTransactionsHistoryState state)
        {
            string authorizeWebUrl = _sessionManager.AuthorizeWebUrl("/user/orders/buyback?is_mobile_app=true");

            var reviewExtensionController = new ReviewExtensionController(
                _servicesContainer.ImageRepository,
                _review,
                state.CompleteWithReviewGood,
                state.CompleteWithReviewBad);

            await ShowPageAsync(
                new WebPageController(
                    "Transactions History",
                    _servicesContainer,
                    url: authorizeWebUrl,
                    extension: reviewExtensionController),
                c => c.RunAsync(state.CompleteWithClose));
        }

        protected override void WebTerms(WebTermsState state) => WebTermsBase(state.CompleteWithClose);

        /// <summary>
        /// The close action is wrapped in a lambda so the session in arg0 is handed back on close,
        /// letting checkout continue with the same session.
        /// </summary>
        protected override void WebCheckoutTerms(WebCheckoutTermsState state, Session arg0) => WebTermsBase(() => state.CompleteWithClose(arg0));

        void WebTermsBase(Action close)
        {
            ShowWebPage("Terms and conditions", $"https://{MisalioApi.Host}/api/page?type=TermsAndConditions&is_mobile_app=true", close);
        }

        /// <summary>
        /// Builds an authorized URL from the saved checkout session and the payload's
        /// paypalIdentityUrl, with "&amp;is_mobile_app=true" appended. Cookies are cleared before
        /// the page is shown.
        /// </summary>
        protected override async void WebChangePaypal(WebChangePaypalState state)
        {
            _eventTracker.TrackEvent("WebChangePaypal");

            var url = MisalioApi.AuthorizeWebUrl(_checkoutParams.Session, _checkoutParams.Payload.meta.paypalIdentityUrl + "&is_mobile_app=true");
            _systemActionsService.ClearCookies();

            // Receives a URL string from the web page controller. It acts only when the URL
            // contains the identity process path and its host does not contain "paypal". For
            // example, a return to the app's own host on /paypal/process/identity qualifies, while
            // the same path on a paypal host does not.
            async void Finish(string arg)
            {
                if (arg.Contains("/paypal/process/identity") &&
                    Uri.TryCreate(arg, UriKind.RelativeOrAbsolute, out var uri) &&
                    !uri.Host.Contains("paypal"))
                {
                    // Records PayPal as the chosen checkout method before the payload is reloaded.
                    _cfg.Checkout_IsPaypalMethod = true;

                    await Task.Delay(TimeSpan.FromMilliseconds(1000));

                    // Refetches the validated payload for the saved session and stores it on the
                    // checkout params. The state is completed with Close whether the reload
                    // succeeds or fails. On failure an alert is shown first, but only if the
                    // exception yields a non-blank message.
                    async void Reload()
                    {
                        try
                        {
                            var checkoutParams = _checkoutParams;
                            var payload = await MisalioApi.ValidateUser(_checkoutParams.Session);
                            checkoutParams.Payload = payload;
                        }
                        catch (Exception ex)
                        {
                            Log.Error(ex);

                            var message = ex.ExtractMessage();
                            if (!string.IsNullOrWhiteSpace(message))
                            {
                                await _alertService.DisplayAlert("Paypal", message, "OK");
                            }
                        }
                        state.CompleteWithClose();
                    }

                    // Reload is async void, so Finish returns right after starting it.
                    Reload();
                }
            }

            await ShowPageAsync(
                new WebPageController(
                    "Paypal",
                    _servicesContainer,
                    url,
                    null,
                    null,
                    Finish),
                c => c.RunAsync(state.CompleteWithClose));
        }

        /// <summary>
        /// The notification variant ignores its parameters and shows the ordinary home page.
        /// </summary>
        protected override void HomePage(HomePageState state, NotificationParams arg0) => HomePage(state);

        protected override async void HomePage(HomePageState state)
        {
            await ShowPageAsync(
                new HomePageController(_servicesContainer, _eventTracker),
                c => c.RunAsync(state));
        }

        /// <summary>
        /// Tracks how many items are in the cart before the page opens. The view model receives
        /// four callbacks, one per way of leaving the cart.
        /// </summary>
        protected override async void CartTab(CartTabState state)
        {
            _eventTracker.TrackEvent("CartOpened", "ItemsCount", _cart.GetTotalQuantity());

            var vm = new CartPage2ViewModel(
                _eventTracker,
                _cart,
                _bookInfoService,
                _alertService,
                state.CompleteWithOpenConditionInfo,
                state.CompleteWithOpenCheckout,
                state.CompleteWithOpenCamera,
                state.CompleteWithOpenProfile);

            View(vm, () => new CartPage2(_platformInfo));

            // Deinit runs only after the await on state.GetResult() returns. Of the pages shown
            // through View, this is the only one whose view model is deinitialized here.
            await state.GetResult();

            vm.Deinit();
        }

        protected override async void ConditionInfo(ConditionInfoState state)
        {
            // The guide is loaded as HTML text from a bundled resource rather than from a URL.
            var popupContainer = new WebPageController(
                "Conditions guide",
                _servicesContainer,
                html: ImageUtils.GetText("condition_info.html"));

            await ShowPageAsync(popupContainer, c => c.RunAsync(state.CompleteWithClose));
        }

        /// <summary>
        /// Runs in the background and is not awaited. A valid session completes with Yes and that
        /// session. A null session, or an exception (which is logged), falls through to No.
        /// </summary>
        protected override void IsLoggedIn(IsLoggedInState state)
        {
            Tasks.Async(async () =>
            {
                try
                {
                    var session = await _sessionManager.GetValidSessionAsync();
                    if (session != null)
                    {
                        state.CompleteWithYes(session);
                        return;
                    }
                }
                catch (Exception ex)
                {
                    Log.Error(ex);
                }

                state.CompleteWithNo();
            }).DoNotAwait();
        }

        /// <summary>
        /// All six IsUserCompleted overloads funnel into one implementation: a Google profile goes
        /// in the third argument, a Facebook profile in the fourth, and the other is passed as
        /// null.
        /// </summary>
        protected override void IsUserCompleted2(IsUserCompletedState state, Session arg0) => IsUserCompletedImpl(state, arg0, null, null);

        protected override void IsUserCompleted2(IsUserCompletedState state, Session arg0, FacebookUserProfile arg1) => IsUserCompletedImpl(state, arg0, null, arg1);

        protected override void IsUserCompleted2(IsUserCompletedState state, Session arg0, GoogleHelperUserProfile arg1) => IsUserCompletedImpl(state, arg0, arg1, null);

        protected override void IsUserCompleted(IsUserCompletedState state, Session arg0) => IsUserCompletedImpl(state, arg0, null, null);

        protected override void IsUserCompleted(IsUserCompletedState state, Session arg0, GoogleHelperUserProfile arg1) => IsUserCompletedImpl(state, arg0, arg1, null);

        protected override void IsUserCompleted(IsUserCompletedState state, Session arg0, FacebookUserProfile arg1) => IsUserCompletedImpl(state, arg0, null, arg1);

        /// <summary>
        /// First registers the push token if there is one: APNS on iOS, FCM on Android, and no
        /// registration on any other platform. Then it validates the user and completes with Yes,
        /// passing CheckoutParams built from the session, the payload and the profiles. A failure
        /// in either registration or validation is logged and completes with Error.
        /// </summary>
        protected async void IsUserCompletedImpl(IsUserCompletedState state, Session session, GoogleHelperUserProfile googleProfile, FacebookUserProfile facebookProfile)
        {
            try
            {
                // Logs only whether the token is set, never its value.
                Log.Info("_pushNotifications.Token:" + (_pushNotifications?.Token != null ? "set" : "null"));
                if (_pushNotifications?.Token != null)
                {
                    switch (Device.RuntimePlatform)
                    {
                        case Device.iOS:
                            await MisalioApi.AddPushId(session, _pushNotifications.Token, PushIdType.APNS_TYPE_ID);
                            break;
                        case Device.Android:
                            await MisalioApi.AddPushId(session, _pushNotifications.Token, PushIdType.FCM_TYPE_ID);
                            break;
                    }
                }

                var payload = await MisalioApi.ValidateUser(session);

                state.CompleteWithYes(new CheckoutParams(session, payload, googleProfile, facebookProfile));
            }
            catch (Exception ex)
            {
                Log.Error(ex);

                state.CompleteWithError();
            }
        }

        protected override void FacebookSignIn2(FacebookSignInState state) => FacebookSignIn(state);

        protected override void GoogleSignIn2(GoogleSignInState state) => GoogleSignIn(state);

        protected override void AppleSignIn2(AppleSignInState state) => AppleSignIn(state);

        /// <summary>
        /// Login and Registration pass true for showLastStepEarn, while Login2 and Registration2
        /// pass false. Otherwise the paths are identical.
        /// </summary>
        protected override void Login(LoginState state) => LoginImpl(state, true);

        protected override void Login2(LoginState state) => LoginImpl(state, false);

        protected override void Registration(RegistrationState state) => RegistrationImpl(state, true);

        protected override void Registration2(RegistrationState state) => RegistrationImpl(state, false);

        protected override void SaveCheckoutParams2(SaveCheckoutParamsState state, CheckoutParams arg0) => SaveCheckoutParams(state, arg0);

        /// <summary>
        /// Each button of the login view model maps to one completion of the state. The alert,
        /// Apple sign-in and Facebook SDK services come from the container rather than from the
        /// constructor fields.
        /// </summary>
        protected void LoginImpl(LoginState state, bool showLastStepEarn)
        {
            View(
                new LoginPage2ViewModel(
                    externalAppService: _externalAppService,
                    cart: _cart,
                    cfg: _cfg,
                    bookInfoService: _bookInfoService,
                    alertService: _servicesContainer.Alert,
                    appleSignIn: _servicesContainer.AppleSignIn,
                    sessionManager: _sessionManager,
                    facebookSdkService: _servicesContainer.FacebookSdk,
                    tracker: _eventTracker,
                    openRegistration: () => state.CompleteWithOpenRegistration(),
                    googleLogin: () => state.CompleteWithGoogleSignIn(),
                    facebookLogin: () => state.CompleteWithFacebookSignIn(),
                    appleLogin: () => state.CompleteWithAppleSignIn(),
                    showLastStepEarn: showLastStepEarn)
                {
                    Close = state.CompleteWithClose,
                    LoginSuccess = state.CompleteWithLoginSuccess
                },
                () => new LoginPage2(_platformInfo));
        }

        /// <summary>
        /// Both the close and the login callbacks complete with Close, so switching to login from
        /// registration leaves the state the same way as closing. Only a finished registration
        /// hands a session on.
        /// </summary>
        protected void RegistrationImpl(RegistrationState state, bool showLastStepEarn)
        {
            View(
                new RegistrationLogin2ViewModel(
                    alertService: _alertService,
                    cart: _cart,
                    cfg: _cfg,
                    bookInfoService: _bookInfoService,
                    sessionManager: _sessionManager,
                    tracker: _eventTracker,
                    close: () => state.CompleteWithClose(),
                    login: () => state.CompleteWithClose(),
                    registrationComplete: session => state.CompleteWithRegistrationCompleted(session),
                    showLastStepEarn: showLastStepEarn),
                () => new RegistrationLogin2Page(_platformInfo));
        }

        /// <summary>
        /// A null profile is treated as a cancel. Google is the only provider that sends the stored
        /// MarketRef with the OAuth request; Apple and Facebook send null.
        /// </summary>
        protected override async void GoogleSignIn(GoogleSignInState state)
        {
            try
            {
                var profile = await _googleHelperService.GetProfile();

                if (profile == null)
                {
                    state.CompleteWithCancel();
                    return;
                }

                var session = await MisalioApi.AuthorizeOAuth(
                    new AuthorizeOAuthRequest
                    {
                        socialId = profile.GoogleId,
                        email = profile.Email,
                        provider = "google"
                    },
                    _cfg.MarketRef);

                // The session is replaced by whatever UpdateSessionAsync returns, so the next
                // state receives the stored version.
                session = await _sessionManager.UpdateSessionAsync(session);

                _eventTracker.TrackEvent("SingIn", "success", "true", "type", "Google");

                state.CompleteWithContinue(session, profile);
            }
            catch (Exception ex)
            {
                Log.Error(ex);

                var message = ex.ExtractMessage();
                if (!string.IsNullOrWhiteSpace(message))
                {
                    await _alertService.DisplayAlert("Google sign in", message, "OK");
                }

                _eventTracker.TrackEvent("SingIn", "success", "false", "type", "Google");

                state.CompleteWithCancel();
            }
        }

        protected override async void AppleSignIn(AppleSignInState state)
        {
            try
            {
                var account = await _appleSignInService?.SignInAsync();
                if (account == null)
                {
                    state.CompleteWithCancel();
                    return;
                }

                // The email is sent only when IsEmail accepts it, otherwise it is sent as null.
                // Apple completes Continue with the session alone and no profile.
                var session = await MisalioApi.AuthorizeOAuth(
                    new AuthorizeOAuthRequest
                    {
                        socialId = account.UserId,
                        apple_token = account.Token,
                        email = account.Email.IsEmail() ? account.Email : null,
                        family_name = account.FamilyName,
                        given_name = account.GivenName,
                        provider = "apple"
                    },
                    null);

                session = await _sessionManager.UpdateSessionAsync(session);

                _eventTracker.TrackEvent("SingIn", "success", "true", "type", "Apple");

                state.CompleteWithContinue(session);
            }
            catch (Exception ex)
            {
                Log.Error(ex);

                var message = ex.ExtractMessage();
                if (!string.IsNullOrWhiteSpace(message))
                {
                    await _alertService.DisplayAlert("Apple sign in", message, "OK");
                }

                _eventTracker.TrackEvent("SingIn", "success", "false", "type", "Apple");

                state.CompleteWithCancel();
            }
        }

        /// <summary>
        /// Uses the native Facebook SDK when the container provides one and otherwise falls back to
        /// the web flow below. The return after the SDK branch keeps both flows from running.
        /// </summary>
        protected override async void FacebookSignIn(FacebookSignInState state)
        {
            if (_servicesContainer.FacebookSdk != null)
            {
                try
                {
                    var profile = await _servicesContainer.FacebookSdk.Login();

                    // A null profile is tracked as cancelled and completes with Close, whereas
                    // Google and Apple use Cancel in this case.
                    if (profile == null)
                    {
                        _eventTracker.TrackEvent("SingIn", "cancelled", "true", "type", "FacebookSdk");
                        state.CompleteWithClose();
                        return;
                    }

                    var session = await MisalioApi.AuthorizeOAuth(
                        new AuthorizeOAuthRequest
                        {
                            provider = "facebook",
                            socialId = profile.UserId,
                            facebook_token = profile.Token,
                            email = profile.Email.IsEmail() ? profile.Email : null,
                            family_name = profile.FamilyName,
                            given_name = profile.GivenName
                        },
                        null);

                    session = await _sessionManager.UpdateSessionAsync(session);

                    _eventTracker.TrackEvent("SingIn", "success", "true", "type", "FacebookSdk");

                    state.CompleteWithContinue(session, profile);
                }
                catch (Exception ex)
                {
                    Log.Error(ex);

                    var message = ex.ExtractMessage();
                    if (!string.IsNullOrWhiteSpace(message))
                    {
                        await _alertService.DisplayAlert("Facebook Login", message, "OK");
                    }

                    _eventTracker.TrackEvent("SingIn", "success", "false", "type", "FacebookSdk");
                    state.CompleteWithClose();
                }
                return;
            }

            // The web flow watches each navigation until the server redirects to the token
            // retrieve endpoint, which carries the user and token in its query.
            await ShowPageAsync(
                new WebPageController(
                    "Facebook sign in",
                    _servicesContainer,
                    url: $"https://{MisalioApi.Host}/connect/facebook?is_mobile_app=true&_destination=/api/user/token/retrieve",
                    onNavigating: url =>
                {
                    AKUtils.Trace("Navigating:" + url);
                    if (url.Contains("api/user/token/retrieve"))
                    {
                        try
                        {
                            // Splits the text after '?' on '&', then on '=' or '#', and unescapes
                            // each value. For example, "…/token/retrieve?user=42&token=abc#x"
                            // gives user "42" and token "abc". A duplicate key or a pair without
                            // '=' throws, and the exception is only logged.
                            var p = url.Split('?').Skip(1).SelectMany(it => it.Split('&')).Select(it => it.Split('=', '#')).ToDictionary(it => it[0], it => Uri.UnescapeDataString(it[1]));

                            if (p.TryGetValue("user", out var user) && p.TryGetValue("token", out var token))
                            {
                                _eventTracker.TrackEvent("SingIn", "success", "true", "type", "FB");

                                // A session is built from the user and token only when both are
                                // present; otherwise nothing completes and the page keeps running.
                                var session = new Session(p["user"], p["token"], null);

                                // Local async void, so the navigation handler returns without
                                // waiting for the session to be stored.
                                async void CompleteAsync()
                                {
                                    try
                                    {
                                        session = await _sessionManager.UpdateSessionAsync(session);

                                        state.CompleteWithContinue(session, null);
                                    }
                                    catch (Exception ex)
                                    {
                                        Log.Error(ex);

                                        var message = ex.ExtractMessage();
                                        if (!string.IsNullOrWhiteSpace(message))
                                        {
                                            await _alertService.DisplayAlert("Facebook Login", message, "OK");
                                        }

                                        state.CompleteWithClose();
                                    }
                                }

                                CompleteAsync();
                            }
                        }
                        catch (Exception ex)
                        {
                            Log.Error(ex);
                        }
                    }

                    // The handler returns true for every URL, including the token URL.
                    return true;
                }),
                c => c.RunAsync(state.CompleteWithClose));
        }

        /// <summary>
        /// Stores the params that the later checkout steps, Checkout and WebChangePaypal read, then
        /// moves on.
        /// </summary>
        protected override void SaveCheckoutParams(SaveCheckoutParamsState state, CheckoutParams arg0)
        {
            _checkoutParams = arg0;

            state.CompleteWithNext();
        }

        /// <summary>
        /// The step 1 page is cached; each visit binds a new view model that carries the current
        /// checkout params and back/next callbacks.
        /// </summary>
        protected override void CheckoutStep1(CheckoutStep1State state)
        {
            View(
                new CheckoutStep1ViewModel(_alertService, _eventTracker, _checkoutParams, state.CompleteWithBack, state.CompleteWithNext),
                () => new CheckoutStep1Page(_platformInfo));
        }

        protected override void CheckoutStep2(CheckoutStep2State state)
        {
            View(
                new CheckoutStep2ViewModel(_alertService, _eventTracker, _checkoutParams, state.CompleteWithBack, state.CompleteWithNext),
                () => new CheckoutStep2Page(_platformInfo));
        }

        /// <summary>
        /// The parameterless overload reuses the session saved in the checkout params.
        /// </summary>
        protected override void Checkout(CheckoutState state) => Checkout(state, _checkoutParams.Session);

        protected override void Checkout(CheckoutState state, Session arg0)
        {
            _eventTracker.TrackEvent("CheckoutOpened");

            // The PayPal email is prefilled only when the payload marks it as confirmed; otherwise
            // an empty string is passed.
            var paypalEmail = _checkoutParams.Payload.data.paypalEmailConfirmed ? _checkoutParams.Payload.data.paypalEmail : "";

            View(
                new CheckoutStep3ViewModel(
                    _cart,
                    _cfg,
                    _bookInfoService,
                    _alertService,
                    _eventTracker,
                    arg0,
                    paypalEmail,
                    () => state.CompleteWithOpenOrderDetails(arg0),
                    () => state.CompleteWithOpenTerms(arg0),
                    () => state.CompleteWithChangePaypal())
                {
                    Close = state.CompleteWithBack,
                    OpenThankYou = (s, t, o) => state.CompleteWithOpenThankYou(new ThankYouParams(s, t, o))
                },
                () => new CheckoutStep3Page(_platformInfo));
        }

        /// <summary>
        /// Closing hands the session back so checkout can resume with it.
        /// </summary>
        protected override void OrderDetails(OrderDetailsState state, Session arg0)
        {
            _eventTracker.TrackEvent("OrdersDetailOpened", "ItemsCount", _cart.GetTotalQuantity());

            View(
                new OrderDetailsViewModel(() => state.CompleteWithClose(arg0), _cart, _bookInfoService),
                () => new OrderDetailsPage(_platformInfo));
        }

        protected override void SaveThankYouParams(SaveThankYouParamsState state, ThankYouParams arg0)
        {
            _thankYouParams = arg0;

            state.CompleteWithNext();
        }

        protected override void ThankYou(ThankYouState state)
        {
            if (_thankYouParams == null)
            {
                state.CompleteWithClose();
                return;
            }

            // The review controller is allowed to prompt once an order has been confirmed.
            _review.AllowReview();

            var orderId = _thankYouParams.OrderId;

            // Opens the order's page with the user's authorization and a popup that shows the
            // order number.
            string authorizeWebUrl = _sessionManager.AuthorizeWebUrl("/user/sell/order/" + orderId + "?is_mobile_app=true");

            var popupController = new PopupExtensionController(
                _servicesContainer.ImageRepository,
                "Thank you!",
                "Order #" + orderId + " confirmed, follow the steps below");

            ShowPage(
                new WebPageController(
                    "Transactions History",
                    _servicesContainer,
                    url: authorizeWebUrl,
                    extension: popupController),
                c => c.RunAsync(state.CompleteWithClose));
        }

        protected override void ClearThankYouParams(ClearThankYouParamsState state)
        {
            // Clearing makes a later ThankYou without a newly saved order close immediately.
            _thankYouParams = null;

            state.CompleteWithNext();
        }

        protected override void NotificationReviewPage(NotificationReviewPageState state, string arg0)
        {
            _eventTracker.TrackEvent("RateUsAppeared");

            // The review page can end three ways: not now, a good star rating, or a bad star
            // rating.
            ShowPage(
                new ReviewPageController(_review, _servicesContainer.ImageRepository),
                c => c.RunAsync(
                    state.CompleteWithNotNow,
                    state.CompleteWithStarsGood,
                    state.CompleteWithStarsBad));
        }

        protected override void NotificationOpenStoreForReview(OpenStoreForReviewState state) => OpenStoreForReview(state);

        /// <summary>
        /// The state moves on before the store is opened, so a failure while opening the store is
        /// only logged and does not change the flow. Platforms other than the three listed open
        /// nothing, and Amazon is given the Google package id.
        /// </summary>
        protected override void OpenStoreForReview(OpenStoreForReviewState state)
        {
            state.CompleteWithNext();

            try
            {
                switch (MisalioDevice.RuntimePlatform)
                {
                    case MisalioDevice.PlatformId.iOS:

                        _externalAppService.OpenBrowser("https://apps.apple.com/us/app/xxx/id" + Cfg.AppleId + "?action=write-review");
                        break;

                    case MisalioDevice.PlatformId.GooglePlay:
                        _externalAppService.OpenBrowser("market://details?id=" + Cfg.GooglePackageId);
                        break;

                    case MisalioDevice.PlatformId.Amazon:

                        _externalAppService.OpenBrowser("amzn://apps/android?p=" + Cfg.GooglePackageId);
                        break;
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        protected override void ParseNotification(ParseNotificationState state, IDictionary<string, string> arg0)
        {
            // A missing action key leaves action null, which lands in the default case.
            arg0.TryGetValue("push_notification_action", out var action);

            switch (action)
            {
                case "open_review":

                    // parse review text
                    arg0.TryGetValue("review_text", out var reviewText);

                    // reviewText is null when the notification has no review_text.
                    state.CompleteWithReview(reviewText);
                    break;

                case "apply_promo":

                    arg0.TryGetValue("promo_code", out var promoCode);
                    arg0.TryGetValue("promo_title", out var promoTitle);
                    arg0.TryGetValue("promo_body", out var promoBody);

                    // The promo code is always written to config, even as null when the key is
                    // missing, which replaces any code stored earlier.
                    _cfg.SharedBonusCode = promoCode;
                    state.CompleteWithPromoCode(new NotificationParams(promoTitle, promoBody));
                    break;

                case "open_url":

                    // A URL is opened only if present and parseable as a relative or absolute URI.
                    // The state completes with Default in either case.
                    if (arg0.TryGetValue("url", out var link) &&
                        Uri.TryCreate(link, UriKind.RelativeOrAbsolute, out var uri))
                    {
                        _externalAppService.OpenBrowser(link);
                    }

                    state.CompleteWithDefault();
                    break;

                default:
                    state.CompleteWithDefault();
                    break;
            }
        }
    }
}
