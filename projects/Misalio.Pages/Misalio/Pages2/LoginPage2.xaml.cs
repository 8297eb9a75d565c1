/*
 * Sign-in page: email, password, a registration link and external sign-in buttons, with Apple's
 * shown only when AppleLoginAvailable.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Misalio.Views;
using Services;
using static Misalio.Pages2.PageParts;

namespace Misalio.Pages2
{
    public class LoginPage2 : InsetsPage
    {
        public LoginPage2(IPlatformInfo platformInfo) : base(platformInfo)
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            ButtonSecondary SignInWith(string name, string commandPath)
            {
                var button = new ButtonSecondary { Text = "Sign in with " + name, HeightRequest = 48 };
                button.SetBinding(ButtonSecondary.CommandProperty, CommandBinding(commandPath));
                return button;
            }

            var apple = SignInWith("Apple", "AppleLogin");
            apple.SetBinding(VisualElement.IsVisibleProperty, new Binding("AppleLoginAvailable"));

            var layout = PageGrid(this, "Sign in", "Close", 0, new ScrollView
            {
                Content = Body(
                    EarnLine(),
                    Heading("Sign in"),
                    Field("EMAIL", "EmailEntry", "Enter your email", Keyboard.Email),
                    Field("PASSWORD", "PasswordEntry", "Enter your password", isPassword: true),
                    PrimaryButton("Sign in", "LoginCommand", new Thickness(0, 30, 0, 0)),
                    Link("Create an account", "OpenRegistration"),
                    SignInWith("Google", "GoogleLogin"),
                    SignInWith("Facebook", "FacebookLogin"),
                    apple),
            });
            Overlay(layout, new Loading(), "Loading");
            Overlay(layout, new NoInternet(), "NoInternet").SetBinding(NoInternet.CommandProperty, CommandBinding("NoInternetClose"));
        }
    }
}
