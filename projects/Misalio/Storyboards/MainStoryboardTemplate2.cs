/*
 * Runs the main app flow as a chain of states. RunFromStart enters the first node, awaits the
 * current state's chosen transition, and calls it to enter the next node, repeating until
 * cancelled. Entering a node records its state as current and calls the matching abstract node
 * method, which a subclass implements to do the node's work and then call a CompleteWith method on
 * that state. A CompleteWith call only stores a factory; the next node is entered when the loop
 * runs that factory. Boolean flags kept by some states choose the node overload and where a close,
 * cancel or error leads.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Misalio.Messages;
using Services;

namespace Misalio.Storyboards
{
    /// <summary>
    /// The main storyboard's graph: one method per node, one state per visit. A state's first CompleteWith... call
    /// chooses the edge to the next node; later calls are ignored.
    /// </summary>
    abstract class MainStoryboardTemplate2
    {
        /// <summary>
        /// Holds the state most recently entered and is replaced before its node method runs, so a
        /// notification arriving during or after that call targets the new state. It stays null
        /// until RunFromStart enters the first node.
        /// </summary>
        State? _current;

        /// <summary>
        /// The first node is entered synchronously inside this call, before any await. If a node
        /// method completes its state during its own call, the task is already done and the loop
        /// moves on at once. Cancelling the token makes WaitAsync throw OperationCanceledException,
        /// which is caught so the method returns normally and the last state is never completed.
        /// Any other exception from a node method propagates out and ends the flow.
        /// </summary>
        public async Task RunFromStart(CancellationToken token)
        {
            var state = Enter(new IsFirstStartState(this), IsFirstStart);
            try
            {
                while (!token.IsCancellationRequested)
                {
                    var next = await state.Next.WaitAsync(token);
                    // Calling the factory enters the next node, so that node method runs here on
                    // the loop, not inside the CompleteWith call that chose it.
                    state = next();
                }
            }
            catch (OperationCanceledException)
            {
            }
        }

        /// <summary>Leaves the current node for ParseNotification.</summary>
        public void OnNotification(IDictionary<string, string> data)
            => _current?.Complete(() => Enter(new ParseNotificationState(this), s => ParseNotification(s, data)));

        /// <summary>
        /// Generic so each node method receives its concrete state type while the loop gets the
        /// state back as State. Example: Enter(new HomePageState(this), HomePage) sets _current,
        /// calls HomePage(state), and returns that state for the loop to await.
        /// </summary>
        State Enter<T>(T state, Action<T> node) where T : State
        {
            _current = state;
            node(state);
            return state;
        }

        /// <summary>
        /// These helpers are passed as Func&lt;State&gt; method groups, so Complete(S.HomePageNode)
        /// waits to build the state until the loop calls it, and each visit gets a new state with a
        /// new completion task.
        /// </summary>
        State HomePageNode() => Enter(new HomePageState(this), HomePage);
        State CartTabNode() => Enter(new CartTabState(this), CartTab);
        State ProfileTabNode() => Enter(new ProfileTabState(this), ProfileTab);
        State LoginNode(bool second) => Enter(new LoginState(this, second), second ? Login2 : Login);
        State CheckoutNode() => Enter(new CheckoutState(this), Checkout);
        /// <summary>
        /// The Session overload reaches Checkout(state, session), used when returning from order
        /// details or terms. The parameterless one reaches Checkout(state), used from checkout step
        /// 2 and from WebChangePaypal.
        /// </summary>
        State CheckoutNode(Session session) => Enter(new CheckoutState(this), s => Checkout(s, session));

        /// <summary>
        /// Builds one IsUserCompletedState and picks the node overload. A Google profile is checked
        /// first, so it wins if both profiles are given; a Facebook profile comes next; otherwise
        /// the session-only form is used. second selects the IsUserCompleted2 family. Example:
        /// Google sign-in started from the profile tab passes second true and the profile, so the
        /// node method called is IsUserCompleted2(s, session, google).
        /// </summary>
        State IsUserCompletedNode(bool second, Session session, GoogleHelperUserProfile? google = null, FacebookUserProfile? facebook = null)
        {
            var state = new IsUserCompletedState(this, second);
            if (google != null)
                return Enter(state, s => { if (second) IsUserCompleted2(s, session, google); else IsUserCompleted(s, session, google); });
            if (facebook != null)
                return Enter(state, s => { if (second) IsUserCompleted2(s, session, facebook); else IsUserCompleted(s, session, facebook); });
            return Enter(state, s => { if (second) IsUserCompleted2(s, session); else IsUserCompleted(s, session); });
        }

        /// <summary>
        /// Each node method must eventually call a CompleteWith method on its state; otherwise the
        /// loop keeps waiting on that state until a notification or cancellation arrives.
        /// Parameters after the state are the data the incoming edge passes along.
        /// </summary>
        protected abstract void IsFirstStart(IsFirstStartState state);
        protected abstract void FirstTutorial(TutorialState state);
        protected abstract void Tutorial(TutorialState state);
        protected abstract void HomePage(HomePageState state);
        protected abstract void HomePage(HomePageState state, NotificationParams arg0);
        protected abstract void CartTab(CartTabState state);
        protected abstract void ConditionInfo(ConditionInfoState state);
        protected abstract void IsLoggedIn(IsLoggedInState state);
        protected abstract void Login(LoginState state);
        protected abstract void Login2(LoginState state);
        protected abstract void Registration(RegistrationState state);
        protected abstract void Registration2(RegistrationState state);
        protected abstract void GoogleSignIn(GoogleSignInState state);
        protected abstract void GoogleSignIn2(GoogleSignInState state);
        protected abstract void FacebookSignIn(FacebookSignInState state);
        protected abstract void FacebookSignIn2(FacebookSignInState state);
        protected abstract void AppleSignIn(AppleSignInState state);
        protected abstract void AppleSignIn2(AppleSignInState state);
        protected abstract void IsUserCompleted(IsUserCompletedState state, Session arg0);
        protected abstract void IsUserCompleted(IsUserCompletedState state, Session arg0, GoogleHelperUserProfile arg1);
        protected abstract void IsUserCompleted(IsUserCompletedState state, Session arg0, FacebookUserProfile arg1);
        protected abstract void IsUserCompleted2(IsUserCompletedState state, Session arg0);
        protected abstract void IsUserCompleted2(IsUserCompletedState state, Session arg0, GoogleHelperUserProfile arg1);
        protected abstract void IsUserCompleted2(IsUserCompletedState state, Session arg0, FacebookUserProfile arg1);
        protected abstract void SaveCheckoutParams(SaveCheckoutParamsState state, CheckoutParams arg0);
        protected abstract void SaveCheckoutParams2(SaveCheckoutParamsState state, CheckoutParams arg0);
        protected abstract void CheckoutStep1(CheckoutStep1State state);
        protected abstract void CheckoutStep2(CheckoutStep2State state);
        protected abstract void Checkout(CheckoutState state);
        protected abstract void Checkout(CheckoutState state, Session arg0);
        protected abstract void OrderDetails(OrderDetailsState state, Session arg0);
        protected abstract void WebCheckoutTerms(WebCheckoutTermsState state, Session arg0);
        protected abstract void WebChangePaypal(WebChangePaypalState state);
        protected abstract void SaveThankYouParams(SaveThankYouParamsState state, ThankYouParams arg0);
        protected abstract void ThankYou(ThankYouState state);
        protected abstract void ClearThankYouParams(ClearThankYouParamsState state);
        protected abstract void ProfileTab(ProfileTabState state);
        protected abstract void WebUserGuide(WebUserGuideState state);
        protected abstract void WebPrivacyPolicy(WebPrivacyPolicyState state);
        protected abstract void WebContacts(WebContactsState state);
        protected abstract void WebTerms(WebTermsState state);
        protected abstract void WebTransactionsHistory(WebTransactionsHistoryState state);
        protected abstract void OpenStoreForReview(OpenStoreForReviewState state);
        protected abstract void ParseNotification(ParseNotificationState state, IDictionary<string, string> arg0);
        protected abstract void NotificationReviewPage(NotificationReviewPageState state, string arg0);
        protected abstract void NotificationOpenStoreForReview(OpenStoreForReviewState state);
        protected abstract void BadReviewWebContacts(WebContactsState state);

        public abstract class State
        {
            /// <summary>
            /// RunContinuationsAsynchronously keeps TrySetResult from running the awaiting loop
            /// inline. A CompleteWith call therefore returns to the node code before the next node
            /// is entered, instead of nesting the next node inside it.
            /// </summary>
            readonly TaskCompletionSource<Func<State>> _next = new(TaskCreationOptions.RunContinuationsAsynchronously);

            /// <summary>
            /// Lets each state reach its storyboard's private Enter and node helpers, which is how
            /// transitions are built.
            /// </summary>
            private protected readonly MainStoryboardTemplate2 S;

            private protected State(MainStoryboardTemplate2 storyboard) => S = storyboard;

            internal Task<Func<State>> Next => _next.Task;

            /// <summary>
            /// Lets outside callers await the state being left as a plain Task, without exposing
            /// the next-node factory.
            /// </summary>
            public Task GetResult() => _next.Task;

            /// <summary>
            /// TrySetResult keeps only the first factory, whether it comes from a CompleteWith call
            /// or from OnNotification. Example: if a notification completes a HomePageState first,
            /// a later CompleteWithOpenCart on that state has no effect and the loop goes to
            /// ParseNotification; if the cart was chosen first, the notification is dropped. A
            /// notification that arrives before any node is entered is also dropped, because
            /// _current is null.
            /// </summary>
            internal void Complete(Func<State> next) => _next.TrySetResult(next);
        }

        public class IsFirstStartState : State
        {
            internal IsFirstStartState(MainStoryboardTemplate2 s) : base(s) { }
            /// <summary>
            /// Yes enters a TutorialState through FirstTutorial; No goes straight to the home page.
            /// </summary>
            public void CompleteWithYes() => Complete(() => S.Enter(new TutorialState(S), S.FirstTutorial));
            public void CompleteWithNo() => Complete(S.HomePageNode);
        }

        public class TutorialState : State
        {
            internal TutorialState(MainStoryboardTemplate2 s) : base(s) { }
            public void CompleteWithClose() => Complete(S.HomePageNode);
        }

        public class HomePageState : State
        {
            internal HomePageState(MainStoryboardTemplate2 s) : base(s) { }
            /// <summary>
            /// HomePageState is used by both HomePage overloads, the plain one and the one entered
            /// from a promo notification, so both leave through these edges.
            /// </summary>
            public void CompleteWithOpenCart() => Complete(S.CartTabNode);
            public void CompleteWithOpenProfile() => Complete(S.ProfileTabNode);
        }

        public class CartTabState : State
        {
            internal CartTabState(MainStoryboardTemplate2 s) : base(s) { }
            public void CompleteWithOpenConditionInfo() => Complete(() => S.Enter(new ConditionInfoState(S), S.ConditionInfo));
            /// <summary>
            /// Checkout first passes through IsLoggedIn, which chooses between the login flow and
            /// the user completion check.
            /// </summary>
            public void CompleteWithOpenCheckout() => Complete(() => S.Enter(new IsLoggedInState(S), S.IsLoggedIn));
            public void CompleteWithOpenCamera() => Complete(S.HomePageNode);
            public void CompleteWithOpenProfile() => Complete(S.ProfileTabNode);
        }

        public class ConditionInfoState : State
        {
            internal ConditionInfoState(MainStoryboardTemplate2 s) : base(s) { }
            public void CompleteWithClose() => Complete(S.CartTabNode);
        }

        public class IsLoggedInState : State
        {
            internal IsLoggedInState(MainStoryboardTemplate2 s) : base(s) { }
            /// <summary>
            /// A known session skips login and reaches IsUserCompleted with second false; otherwise
            /// Login is entered with second false.
            /// </summary>
            public void CompleteWithYes(Session session) => Complete(() => S.IsUserCompletedNode(false, session));
            public void CompleteWithNo() => Complete(() => S.LoginNode(false));
        }

        /// <summary>Login from checkout, or (second) from the account page.</summary>
        public class LoginState : State
        {
            /// <summary>
            /// _second is false for the flow started from the cart through IsLoggedIn and true for
            /// the flow started from the profile tab. It is passed to every sign-in and
            /// registration state created here, so the whole sub-flow keeps it.
            /// </summary>
            readonly bool _second;
            internal LoginState(MainStoryboardTemplate2 s, bool second) : base(s) => _second = second;
            public void CompleteWithOpenRegistration() => Complete(() => S.Enter(new RegistrationState(S, _second), _second ? S.Registration2 : S.Registration));
            public void CompleteWithGoogleSignIn() => Complete(() => S.Enter(new GoogleSignInState(S, _second), _second ? S.GoogleSignIn2 : S.GoogleSignIn));
            public void CompleteWithFacebookSignIn() => Complete(() => S.Enter(new FacebookSignInState(S, _second), _second ? S.FacebookSignIn2 : S.FacebookSignIn));
            public void CompleteWithAppleSignIn() => Complete(() => S.Enter(new AppleSignInState(S, _second), _second ? S.AppleSignIn2 : S.AppleSignIn));
            public void CompleteWithLoginSuccess(Session session) => Complete(() => S.IsUserCompletedNode(_second, session));
            /// <summary>
            /// Close returns to where the flow began: the profile tab when _second is true, the
            /// cart tab when false.
            /// </summary>
            public void CompleteWithClose() => Complete(_second ? S.ProfileTabNode : S.CartTabNode);
        }

        public class RegistrationState : State
        {
            readonly bool _second;
            internal RegistrationState(MainStoryboardTemplate2 s, bool second) : base(s) => _second = second;
            public void CompleteWithRegistrationCompleted(Session session) => Complete(() => S.IsUserCompletedNode(_second, session));
            /// <summary>
            /// Closing registration, like cancelling any sign-in, returns to a new LoginState with
            /// the same flag.
            /// </summary>
            public void CompleteWithClose() => Complete(() => S.LoginNode(_second));
        }

        public class GoogleSignInState : State
        {
            readonly bool _second;
            internal GoogleSignInState(MainStoryboardTemplate2 s, bool second) : base(s) => _second = second;
            public void CompleteWithContinue(Session session, GoogleHelperUserProfile profile) => Complete(() => S.IsUserCompletedNode(_second, session, google: profile));
            public void CompleteWithCancel() => Complete(() => S.LoginNode(_second));
        }

        public class FacebookSignInState : State
        {
            readonly bool _second;
            internal FacebookSignInState(MainStoryboardTemplate2 s, bool second) : base(s) => _second = second;
            public void CompleteWithContinue(Session session, FacebookUserProfile profile) => Complete(() => S.IsUserCompletedNode(_second, session, facebook: profile));
            public void CompleteWithClose() => Complete(() => S.LoginNode(_second));
        }

        public class AppleSignInState : State
        {
            readonly bool _second;
            internal AppleSignInState(MainStoryboardTemplate2 s, bool second) : base(s) => _second = second;
            /// <summary>
            /// Apple continue carries no profile, so it reaches the session-only IsUserCompleted
            /// overload.
            /// </summary>
            public void CompleteWithContinue(Session session) => Complete(() => S.IsUserCompletedNode(_second, session));
            public void CompleteWithCancel() => Complete(() => S.LoginNode(_second));
        }

        public class IsUserCompletedState : State
        {
            readonly bool _second;
            internal IsUserCompletedState(MainStoryboardTemplate2 s, bool second) : base(s) => _second = second;
            /// <summary>
            /// Both flows go to a save-params node, SaveCheckoutParams2 when _second is true. The
            /// flag is passed on so that node's state knows where Next leads.
            /// </summary>
            public void CompleteWithYes(CheckoutParams checkoutParams)
                => Complete(() => S.Enter(new SaveCheckoutParamsState(S, _second), s => { if (_second) S.SaveCheckoutParams2(s, checkoutParams); else S.SaveCheckoutParams(s, checkoutParams); }));
            /// <summary>
            /// On error the flow returns to its starting tab: profile when _second is true, cart
            /// otherwise.
            /// </summary>
            public void CompleteWithError() => Complete(_second ? S.ProfileTabNode : S.CartTabNode);
        }

        public class SaveCheckoutParamsState : State
        {
            readonly bool _second;
            internal SaveCheckoutParamsState(MainStoryboardTemplate2 s, bool second) : base(s) => _second = second;
            /// <summary>
            /// The conditional is target-typed to Func&lt;State&gt;, mixing a method group and a
            /// lambda. Example paths: cart, IsLoggedIn no, Login, LoginSuccess, IsUserCompleted
            /// yes, SaveCheckoutParams, then CheckoutStep1; profile tab, Login(true), LoginSuccess,
            /// IsUserCompleted2 yes, SaveCheckoutParams2, then back to the profile tab.
            /// </summary>
            public void CompleteWithNext() => Complete(_second ? S.ProfileTabNode : () => S.Enter(new CheckoutStep1State(S), S.CheckoutStep1));
        }

        public class CheckoutStep1State : State
        {
            internal CheckoutStep1State(MainStoryboardTemplate2 s) : base(s) { }
            public void CompleteWithNext() => Complete(() => S.Enter(new CheckoutStep2State(S), S.CheckoutStep2));
            /// <summary>
            /// Steps 1 and 2 link to each other in both directions; back from step 1 leaves
            /// checkout for the cart tab.
            /// </summary>
            public void CompleteWithBack() => Complete(S.CartTabNode);
        }

        public class CheckoutStep2State : State
        {
            internal CheckoutStep2State(MainStoryboardTemplate2 s) : base(s) { }
            public void CompleteWithNext() => Complete(S.CheckoutNode);
            public void CompleteWithBack() => Complete(() => S.Enter(new CheckoutStep1State(S), S.CheckoutStep1));
        }

        public class CheckoutState : State
        {
            internal CheckoutState(MainStoryboardTemplate2 s) : base(s) { }
            /// <summary>
            /// The thank-you page is reached through three nodes in order: SaveThankYouParams, then
            /// ThankYou, then ClearThankYouParams, which leads to the home page.
            /// </summary>
            public void CompleteWithOpenThankYou(ThankYouParams thankYouParams)
                => Complete(() => S.Enter(new SaveThankYouParamsState(S), s => S.SaveThankYouParams(s, thankYouParams)));
            /// <summary>
            /// Order details and terms receive the session and hand it back on close, so returning
            /// re-enters the Session overload of Checkout.
            /// </summary>
            public void CompleteWithOpenOrderDetails(Session session) => Complete(() => S.Enter(new OrderDetailsState(S), s => S.OrderDetails(s, session)));
            public void CompleteWithOpenTerms(Session session) => Complete(() => S.Enter(new WebCheckoutTermsState(S), s => S.WebCheckoutTerms(s, session)));
            public void CompleteWithChangePaypal() => Complete(() => S.Enter(new WebChangePaypalState(S), S.WebChangePaypal));
            public void CompleteWithBack() => Complete(() => S.Enter(new CheckoutStep2State(S), S.CheckoutStep2));
        }

        public class OrderDetailsState : State
        {
            internal OrderDetailsState(MainStoryboardTemplate2 s) : base(s) { }
            public void CompleteWithClose(Session session) => Complete(() => S.CheckoutNode(session));
        }

        public class WebCheckoutTermsState : State
        {
            internal WebCheckoutTermsState(MainStoryboardTemplate2 s) : base(s) { }
            public void CompleteWithClose(Session session) => Complete(() => S.CheckoutNode(session));
        }

        public class WebChangePaypalState : State
        {
            internal WebChangePaypalState(MainStoryboardTemplate2 s) : base(s) { }
            public void CompleteWithClose() => Complete(S.CheckoutNode);
        }

        public class SaveThankYouParamsState : State
        {
            internal SaveThankYouParamsState(MainStoryboardTemplate2 s) : base(s) { }
            public void CompleteWithNext() => Complete(() => S.Enter(new ThankYouState(S), S.ThankYou));
        }

        public class ThankYouState : State
        {
            internal ThankYouState(MainStoryboardTemplate2 s) : base(s) { }
            public void CompleteWithClose() => Complete(() => S.Enter(new ClearThankYouParamsState(S), S.ClearThankYouParams));
        }

        public class ClearThankYouParamsState : State
        {
            internal ClearThankYouParamsState(MainStoryboardTemplate2 s) : base(s) { }
            public void CompleteWithNext() => Complete(S.HomePageNode);
        }

        public class ProfileTabState : State
        {
            internal ProfileTabState(MainStoryboardTemplate2 s) : base(s) { }
            public void CompleteWithOpenCamera() => Complete(S.HomePageNode);
            public void CompleteWithOpenCart() => Complete(S.CartTabNode);
            /// <summary>
            /// Login opened here passes second true, so its close, error and success paths all come
            /// back to the profile tab.
            /// </summary>
            public void CompleteWithOpenLogin() => Complete(() => S.LoginNode(true));
            public void CompleteWithOpenHistory() => Complete(() => S.Enter(new WebTransactionsHistoryState(S), S.WebTransactionsHistory));
            public void CompleteWithOpenUserGuide() => Complete(() => S.Enter(new WebUserGuideState(S), S.WebUserGuide));
            public void CompleteWithOpenContacts() => Complete(() => S.Enter(new WebContactsState(S, false), S.WebContacts));
            public void CompleteWithOpenPrivacyPolicy() => Complete(() => S.Enter(new WebPrivacyPolicyState(S), S.WebPrivacyPolicy));
            public void CompleteWithOpenTerms() => Complete(() => S.Enter(new WebTermsState(S), S.WebTerms));
        }

        public class WebUserGuideState : State
        {
            internal WebUserGuideState(MainStoryboardTemplate2 s) : base(s) { }
            public void CompleteWithClose() => Complete(S.ProfileTabNode);
        }

        public class WebPrivacyPolicyState : State
        {
            internal WebPrivacyPolicyState(MainStoryboardTemplate2 s) : base(s) { }
            public void CompleteWithClose() => Complete(S.ProfileTabNode);
        }

        public class WebTermsState : State
        {
            internal WebTermsState(MainStoryboardTemplate2 s) : base(s) { }
            public void CompleteWithClose() => Complete(S.ProfileTabNode);
        }

        /// <summary>Contacts from the account page, or (afterBadReview) after a bad review from a notification.</summary>
        public class WebContactsState : State
        {
            readonly bool _afterBadReview;
            internal WebContactsState(MainStoryboardTemplate2 s, bool afterBadReview) : base(s) => _afterBadReview = afterBadReview;
            /// <summary>
            /// The flag decides where close leads. Bad stars from a notification set it to true and
            /// lead home; the profile tab and a bad review in transaction history set it to false
            /// and lead back to the profile tab.
            /// </summary>
            public void CompleteWithClose() => Complete(_afterBadReview ? S.HomePageNode : S.ProfileTabNode);
        }

        public class WebTransactionsHistoryState : State
        {
            internal WebTransactionsHistoryState(MainStoryboardTemplate2 s) : base(s) { }
            public void CompleteWithClose() => Complete(S.ProfileTabNode);
            /// <summary>
            /// Reviews from transaction history use the account-page flags. A good review opens the
            /// store with fromNotification false, a bad one opens contacts with afterBadReview
            /// false, and both later return to the profile tab.
            /// </summary>
            public void CompleteWithReviewGood() => Complete(() => S.Enter(new OpenStoreForReviewState(S, false), S.OpenStoreForReview));
            public void CompleteWithReviewBad() => Complete(() => S.Enter(new WebContactsState(S, false), S.WebContacts));
        }

        /// <summary>The store page from the account page, or (fromNotification) from a notification's review page.</summary>
        public class OpenStoreForReviewState : State
        {
            readonly bool _fromNotification;
            internal OpenStoreForReviewState(MainStoryboardTemplate2 s, bool fromNotification) : base(s) => _fromNotification = fromNotification;
            public void CompleteWithNext() => Complete(_fromNotification ? S.HomePageNode : S.ProfileTabNode);
        }

        public class ParseNotificationState : State
        {
            internal ParseNotificationState(MainStoryboardTemplate2 s) : base(s) { }
            /// <summary>
            /// A review text opens the notification review page; a promo enters the home page
            /// through the overload that takes NotificationParams; any other notification enters
            /// the plain home page.
            /// </summary>
            public void CompleteWithReview(string text) => Complete(() => S.Enter(new NotificationReviewPageState(S), s => S.NotificationReviewPage(s, text)));
            public void CompleteWithPromoCode(NotificationParams notificationParams) => Complete(() => S.Enter(new HomePageState(S), s => S.HomePage(s, notificationParams)));
            public void CompleteWithDefault() => Complete(S.HomePageNode);
        }

        public class NotificationReviewPageState : State
        {
            internal NotificationReviewPageState(MainStoryboardTemplate2 s) : base(s) { }
            public void CompleteWithNotNow() => Complete(S.HomePageNode);
            /// <summary>
            /// Both star outcomes set the notification flags and use their own node methods, so the
            /// store page and contacts opened here lead back to the home page.
            /// </summary>
            public void CompleteWithStarsGood() => Complete(() => S.Enter(new OpenStoreForReviewState(S, true), S.NotificationOpenStoreForReview));
            public void CompleteWithStarsBad() => Complete(() => S.Enter(new WebContactsState(S, true), S.BadReviewWebContacts));
        }
    }
}
