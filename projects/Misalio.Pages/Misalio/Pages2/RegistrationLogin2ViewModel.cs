/*
 * Drives a registration form. It checks the email and password pairs, registers the account, logs
 * in with the same credentials, updates the session and passes it to a completion callback.
 * Failures are logged, tracked as an unsuccessful registration, and shown through NoInternet or an
 * alert. Separately, the constructor starts loading the cart's total offer into TotalPrice.
 */
using System;
using Misalio.Core.Services;
using Misalio.Model;
using Services;
using Utils;

namespace Misalio.Pages2
{
    internal class RegistrationLogin2ViewModel : DefaultBaseViewModel
    {
        private readonly IAlertService _alertService;
        private readonly Cfg _cfg;
        private readonly SessionManager _sessionManager;
        private readonly TrackerComponent _tracker;

        private readonly Action<Session> _registrationComplete;
        public Action CloseCommand { get; }
        public bool ShowLastStepEarn { get; }

        public Action LoginCommand { get; }

        public Action RegisterCommand => OnRegister;

        public double TotalPrice { get; private set; }
        
        public string EmailEntry { get; set; }
        public string RepeatEmailEntry { get; set; }
        public string PasswordEntry { get; set; }
        public string RepeatPasswordEntry { get; set; }

        public RegistrationLogin2ViewModel(IAlertService alertService,
            ICart cart, Cfg cfg, IBookInfoService bookInfoService,
            SessionManager sessionManager, TrackerComponent tracker,
            Action close,
            Action login, 
            Action<Session> registrationComplete,
            bool showLastStepEarn)
        {
            _alertService = alertService;
            _cfg = cfg;
            _sessionManager = sessionManager;
            _tracker = tracker;

            _registrationComplete = registrationComplete;
            ShowLastStepEarn = showLastStepEarn;

            LoginCommand = login.MakeTracking(_tracker, "SignInFromRegisterPressed");
            CloseCommand = close;
            
            // The total is fetched without being awaited. Because TotalPrice's setter raises no
            // notification, RaiseChanged is called by hand so the view picks up the late value.
            Tasks.AsyncVoid(async () =>
            {
                TotalPrice = await cart.GetTotalOffer(bookInfoService);
                RaiseChanged(nameof(TotalPrice));
            });
        }

        private async void OnRegister()
        {
            // While a registration is running, Loading is true and further presses return here, so
            // no second request starts.
            if (Loading) return;
            try
            {
                Loading = true;

                var email = EmailEntry;
                var repeatEmail = RepeatEmailEntry;

                var password = PasswordEntry;
                var repeatPassword = RepeatPasswordEntry;
                
                // Validation failures are thrown so the catch block shows their messages in the
                // alert. For example, an empty password throws "Password is required".
                if (!email.IsEmail()) throw new Exception("Email is incorrect");
                if (email != repeatEmail) throw new Exception("The two email addresses must match");
                
                if (password.IsEmpty()) throw new Exception("Password is required");
                if (password != repeatPassword) throw new Exception("Passwords must match");

                // Login follows registration with the same credentials to obtain the userId and
                // token that the session update needs.
                await MisalioApi.Register(email, password, _cfg.MarketRef);

                var loginResponse = await MisalioApi.Login(email, password);
                CalroVioLoggerBuilder.Shared.Info(loginResponse);
                
                _tracker.TrackEvent("Registered", "success", true);

                var session = await _sessionManager.UpdateSessionAsync(loginResponse.userId, loginResponse.token);

                _registrationComplete.TryInvoke(session);
            }
            catch (Exception e)
            {
                CalroVioLoggerBuilder.Shared.Error(e);
                
                _tracker.TrackEvent("Registered", "success", false);

                // Connection errors switch on the NoInternet state instead of an alert showing the
                // exception message.
                if (e.IsNoInternetConnection())
                {
                    NoInternet = true;
                }
                else
                {
                    await _alertService.DisplayAlert("Registration", e.Message, "OK");
                }
            }
            finally
            {
                // Runs on success and on failure, so the form is never left locked in the loading
                // state.
                Loading = false;
            }
        }
    }
}
