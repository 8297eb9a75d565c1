/*
 * Backs the sign-in page. LoginCommand sends the typed email and password to MisalioApi.Login,
 * turns the returned user id and token into a session through SessionManager, and passes that
 * session to LoginSuccess. The other sign-in routes are callbacks passed in, and TotalPrice is
 * filled from the cart for the earn line.
 */
using System;
using Misalio.Core.Services;
using Misalio.Model;
using Services;
using Utils;

namespace Misalio.Pages2
{
    internal class LoginPage2ViewModel : DefaultBaseViewModel
    {
        private readonly IAlertService _alertService;
        private readonly SessionManager _sessionManager;

        public Action Close { get; set; }
        public Action<Session> LoginSuccess { get; set; }

        /// <summary>
        /// Expression-bodied, so each read makes a new delegate to OnLogin.
        /// </summary>
        public Action LoginCommand => OnLogin;
        public Action OpenRegistration { get; }
        public Action GoogleLogin { get; }
        public Action FacebookLogin { get; }
        public Action AppleLogin { get; }
        public bool AppleLoginAvailable { get; }
        public bool ShowLastStepEarn { get; }
        public double TotalPrice { get; private set; }

        public string EmailEntry { get; set; }
        public string PasswordEntry { get; set; }

        public LoginPage2ViewModel(IExternalAppService externalAppService,
            ICart cart, Cfg cfg, IBookInfoService bookInfoService,
            IAlertService alertService, IAppleSignInService appleSignIn,
            SessionManager sessionManager, IFacebookSdkService facebookSdkService,
            TrackerComponent tracker,
            Action openRegistration,
            Action googleLogin,
            Action facebookLogin,
            Action appleLogin,
            bool showLastStepEarn)
        {
            _alertService = alertService;
            _sessionManager = sessionManager;

            OpenRegistration = openRegistration;
            GoogleLogin = googleLogin;
            FacebookLogin = facebookLogin;
            AppleLogin = appleLogin;
            // A null sign-in service counts as unavailable, since == true turns the null from ?.
            // into false.
            AppleLoginAvailable = appleSignIn?.IsAvailable == true;
            ShowLastStepEarn = showLastStepEarn;

            Tasks.AsyncVoid(async () =>
            {
                // TotalPrice's private setter raises no change, so RaiseChanged is called here for
                // the bound earn line to update.
                TotalPrice = await cart.GetTotalOffer(bookInfoService);
                RaiseChanged(nameof(TotalPrice));
            });
        }

        private async void OnLogin()
        {
            try
            {
                Loading = true;

                var loginResponse = await MisalioApi.Login(EmailEntry, PasswordEntry);
                var session = await _sessionManager.UpdateSessionAsync(loginResponse.userId, loginResponse.token);

                LoginSuccess?.Invoke(session);
            }
            catch (Exception e)
            {
                // Every error is logged first; a lost connection then shows the NoInternet overlay
                // instead of an alert, and Loading is cleared in finally either way.
                CalroVioLoggerBuilder.Shared.Error(e);

                if (e.IsNoInternetConnection())
                    NoInternet = true;
                else
                    await _alertService.DisplayAlert("Sign in", e.Message, "OK");
            }
            finally
            {
                Loading = false;
            }
        }
    }
}
