/*
 * Checkout step one: name and phone fields, an email field shown only when IsEmailRequired, and
 * Next.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Services;
using static Misalio.Pages2.PageParts;

namespace Misalio.Pages2;

public class CheckoutStep1Page : InsetsPage
{
	public CheckoutStep1Page(IPlatformInfo platformInfo) : base(platformInfo)
	{
		InitializeComponent();
	}

	private void InitializeComponent()
	{
		var email = Field("EMAIL", "EmailEntry", "Enter your email", Keyboard.Email);
		email.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsEmailRequired"));

		var content = Body(
			Heading("Step 1. Contacts"),
			Field("FIRST NAME", "FirstNameEntry", "Enter your first name"),
			Field("LAST NAME", "LastNameEntry", "Enter your last name"),
			Field("PHONE", "PhoneEntry", "e.g. 2125550100", Keyboard.Telephone),
			email,
			PrimaryButton("Next", "NextCommand", new Thickness(0, 30, 0, 132)));
		content.Padding = new Thickness(15, 0, 15, 260);
		PageGrid(this, "Checkout", "Close", 1, new ScrollView { Content = content });
	}
}
