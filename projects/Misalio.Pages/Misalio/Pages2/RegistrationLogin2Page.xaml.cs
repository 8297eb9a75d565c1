/*
 * Registration page: email and password each entered twice, Register and a sign-in link, with
 * Loading and NoInternet overlays.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Misalio.Views;
using Services;
using static Misalio.Pages2.PageParts;

namespace Misalio.Pages2
{
    public class RegistrationLogin2Page : InsetsPage
    {
        public RegistrationLogin2Page(IPlatformInfo platformInfo) : base(platformInfo)
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            var layout = PageGrid(this, "Registration", "CloseCommand", 0, new ScrollView
            {
                Content = Body(
                    EarnLine(),
                    Heading("Create an account"),
                    Field("EMAIL", "EmailEntry", "Enter your email", Keyboard.Email),
                    Field("REPEAT EMAIL", "RepeatEmailEntry", "Enter your email again", Keyboard.Email),
                    Field("PASSWORD", "PasswordEntry", "Enter your password", isPassword: true),
                    Field("REPEAT PASSWORD", "RepeatPasswordEntry", "Enter your password again", isPassword: true),
                    PrimaryButton("Register", "RegisterCommand", new Thickness(0, 30, 0, 0)),
                    Link("Already have an account? Sign in", "LoginCommand")),
            });
            Overlay(layout, new Loading(), "Loading");
            Overlay(layout, new NoInternet(), "NoInternet").SetBinding(NoInternet.CommandProperty, CommandBinding("NoInternetClose"));
        }
    }
}
