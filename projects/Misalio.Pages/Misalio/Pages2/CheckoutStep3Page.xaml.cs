/*
 * Builds the third checkout page in code, binding its labels, visibility flags and tap commands to
 * the page's binding context. Paired controls that swap with each other read one source property:
 * one binds to it directly, and the other reads it through an inverting or null-testing converter.
 */
using System.Linq;
using System.Reflection;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Controls.Xaml.Internals;
using Microsoft.Maui.Graphics;
using Utils;
using Controls;
using Misalio.Views;

namespace Misalio.Pages2;

public partial class CheckoutStep3Page : ContentPage
{
	private void InitializeComponent()
	{
		var textColor = Color.FromArgb("#CC000000");
		var accentColor = Color.FromArgb("#52BEFF");
		var captionColor = Color.FromArgb("#7D8D97");
		var warningColor = Color.FromArgb("#DB4437");
		var shadowColor = Color.FromArgb("#01000000");
		const string MethodCss = "border:1px solid #D4E8FE;border-radius:6px;";
		const string FieldCss = "background:#F2F5FA;border-radius:6px;";

		Image StepImage(string resource)
		{
			var image = ResourceImage(resource, 27);
			image.VerticalOptions = LayoutOptions.Center;
			return image;
		}

		Label MethodLabel(string text) => new Label
		{
			Text = text,
			TextColor = textColor,
			FontSize = 18,
			HorizontalOptions = LayoutOptions.Center,
		};

		Label Caption(string text) => new Label
		{
			Text = text,
			TextColor = captionColor,
			FontSize = 12,
			FontAttributes = FontAttributes.Bold,
			Margin = new Thickness(0, 29, 0, 0),
			HorizontalOptions = LayoutOptions.Start,
		};

		var scope = NameScope.GetNameScope(this) ?? new NameScope();
		NameScope.SetNameScope(this, scope);

		BonusCodeEntry = new Entry();
		scope.RegisterName("BonusCodeEntry", BonusCodeEntry);
		if (BonusCodeEntry.StyleId == null)
			BonusCodeEntry.StyleId = "BonusCodeEntry";

		BackgroundColor = Colors.White;
		this.SetBinding(PageUtils.HardwareBackCommandProperty, ConvertedBinding("Close", new ToCommandExtension(), scope, this));

		var layout = new Grid
		{
			RowDefinitions =
			{
				new RowDefinition(new GridLength(44)),
				new RowDefinition(new GridLength(39)),
				new RowDefinition(GridLength.Star),
			},
		};

		var header = new Grid();
		Grid.SetRow(header, 0);
		header.Children.Add(new Label
		{
			Text = "Checkout",
			FontSize = 17,
			FontAttributes = FontAttributes.Bold,
			HorizontalOptions = LayoutOptions.Center,
			VerticalOptions = LayoutOptions.Center,
		});
		var backImage = ResourceImage("view_arrow_back.png", 30);
		backImage.Margin = new Thickness(7);
		backImage.HorizontalOptions = LayoutOptions.Start;
		backImage.VerticalOptions = LayoutOptions.Center;
		var backTap = new TapGestureRecognizer();
		backTap.SetBinding(TapGestureRecognizer.CommandProperty, ConvertedBinding("Close", new ToCommandExtension(), scope, backTap, backImage, header, layout, this));
		backImage.GestureRecognizers.Add(backTap);
		header.Children.Add(backImage);
		layout.Children.Add(header);

		var steps = new StackLayout
		{
			Spacing = 5,
			Orientation = StackOrientation.Horizontal,
			HorizontalOptions = LayoutOptions.Center,
			VerticalOptions = LayoutOptions.Center,
		};
		Grid.SetRow(steps, 1);
		steps.Children.Add(StepImage("step1_gray.png"));
		steps.Children.Add(new BoxView { WidthRequest = 60, HeightRequest = 1, VerticalOptions = LayoutOptions.Center, Color = Color.FromArgb("#33000000") });
		steps.Children.Add(StepImage("step2_gray.png"));
		steps.Children.Add(new BoxView { WidthRequest = 60, HeightRequest = 1, VerticalOptions = LayoutOptions.Center, Color = accentColor });
		steps.Children.Add(StepImage("step3_blue.png"));
		layout.Children.Add(steps);

		var scroll = new ScrollView();
		Grid.SetRow(scroll, 2);
		var content = new StackLayout { Spacing = 0, Margin = new Thickness(15, 0) };

		content.Children.Add(new Label
		{
			Text = "Step 3. Checkout",
			TextColor = textColor,
			Margin = new Thickness(0, 20, 0, 0),
			FontSize = 20,
			FontAttributes = FontAttributes.Bold,
			HorizontalOptions = LayoutOptions.Start,
		});
		content.Children.Add(new Label
		{
			Text = "How do we pay you",
			TextColor = textColor,
			Margin = new Thickness(0, 15, 0, 0),
			FontSize = 18,
			FontAttributes = FontAttributes.Bold,
			HorizontalOptions = LayoutOptions.Start,
		});

		var methods = new Grid
		{
			ColumnSpacing = 10,
			HeightRequest = 77,
			Margin = new Thickness(0, 12, 0, 0),
			ColumnDefinitions =
			{
				new ColumnDefinition(GridLength.Star),
				new ColumnDefinition(GridLength.Star),
			},
		};

		var checkSelected = new BorderSecondary();
		Grid.SetColumn(checkSelected, 0);
		checkSelected.SetBinding(VisualElement.IsVisibleProperty, ConvertedBinding("IsPaypalMethod", new InvertBoolExtension(), scope, checkSelected, methods, content, scroll, layout, this));
		var checkSelectedContent = new StackLayout();
		checkSelectedContent.Children.Add(ResourceImage("icon_check_blue.png", 27));
		checkSelectedContent.Children.Add(MethodLabel("Check"));
		checkSelected.SetValue(ContentView.ContentProperty, checkSelectedContent);
		methods.Children.Add(checkSelected);

		var checkOption = new Grid();
		Grid.SetColumn(checkOption, 0);
		checkOption.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsPaypalMethod"));
		var checkBorder = new CssView { Margin = new Thickness(0) };
		checkBorder.SetValue(ImageUtils.CssProperty, MethodCss);
		checkOption.Children.Add(checkBorder);
		var checkOptionContent = new StackLayout { VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Center };
		checkOptionContent.Children.Add(ResourceImage("icon_check_gray.png", 27));
		checkOptionContent.Children.Add(MethodLabel("Check"));
		checkOption.Children.Add(checkOptionContent);
		var checkHitArea = new Label();
		var checkTap = new TapGestureRecognizer();
		checkTap.SetBinding(TapGestureRecognizer.CommandProperty, ConvertedBinding("UseCheckPayment", new ToCommandExtension(), scope, checkTap, checkHitArea, checkOption, methods, content, scroll, layout, this));
		checkHitArea.GestureRecognizers.Add(checkTap);
		checkOption.Children.Add(checkHitArea);
		methods.Children.Add(checkOption);

		var paypalSelected = new BorderSecondary();
		Grid.SetColumn(paypalSelected, 1);
		paypalSelected.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsPaypalMethod"));
		var paypalSelectedContent = new StackLayout();
		paypalSelectedContent.Children.Add(ResourceImage("icon_paypal_blue.png", 27));
		paypalSelectedContent.Children.Add(MethodLabel("Paypal"));
		paypalSelected.SetValue(ContentView.ContentProperty, paypalSelectedContent);
		methods.Children.Add(paypalSelected);

		var paypalOption = new Grid();
		Grid.SetColumn(paypalOption, 1);
		paypalOption.SetBinding(VisualElement.IsVisibleProperty, ConvertedBinding("IsPaypalMethod", new InvertBoolExtension(), scope, paypalOption, methods, content, scroll, layout, this));
		var paypalBorder = new CssView { Margin = new Thickness(0) };
		paypalBorder.SetValue(ImageUtils.CssProperty, MethodCss);
		paypalOption.Children.Add(paypalBorder);
		var paypalOptionContent = new StackLayout { VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Center };
		paypalOptionContent.Children.Add(ResourceImage("icon_paypal_gray.png", 27));
		paypalOptionContent.Children.Add(MethodLabel("Paypal"));
		paypalOption.Children.Add(paypalOptionContent);
		var paypalHitArea = new Label();
		var paypalTap = new TapGestureRecognizer();
		paypalTap.SetBinding(TapGestureRecognizer.CommandProperty, ConvertedBinding("UsePaypalPayment", new ToCommandExtension(), scope, paypalTap, paypalHitArea, paypalOption, methods, content, scroll, layout, this));
		paypalHitArea.GestureRecognizers.Add(paypalTap);
		paypalOption.Children.Add(paypalHitArea);
		methods.Children.Add(paypalOption);

		content.Children.Add(methods);

		var paypalCaption = Caption("PAYPAL EMAIL");
		paypalCaption.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsPaypalMethod"));
		content.Children.Add(paypalCaption);

		var paypalField = new Grid { HeightRequest = 46, Margin = new Thickness(0, 5, 0, 0) };
		paypalField.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsPaypalMethod"));
		var paypalBackground = new CssView();
		paypalBackground.SetValue(ImageUtils.CssProperty, FieldCss);
		paypalField.Children.Add(paypalBackground);
		var paypalEmail = new Label
		{
			Margin = new Thickness(8, 0),
			TextColor = Colors.Black,
			FontSize = 16,
			HorizontalOptions = LayoutOptions.Start,
			VerticalOptions = LayoutOptions.Center,
		};
		paypalEmail.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsPaypalMethod"));
		paypalEmail.SetBinding(Label.TextProperty, new Binding("PaypalEmail"));
		paypalField.Children.Add(paypalEmail);
		var changeEmail = new Label
		{
			Margin = new Thickness(0, 0, 12, 0),
			Text = "Change",
			TextColor = accentColor,
			FontSize = 16,
			HorizontalOptions = LayoutOptions.End,
			VerticalOptions = LayoutOptions.Center,
		};
		var changeEmailTap = new TapGestureRecognizer();
		changeEmailTap.SetBinding(TapGestureRecognizer.CommandProperty, ConvertedBinding("ChangePaypalEmail", new ToCommandExtension(), scope, changeEmailTap, changeEmail, paypalField, content, scroll, layout, this));
		changeEmail.GestureRecognizers.Add(changeEmailTap);
		paypalField.Children.Add(changeEmail);
		content.Children.Add(paypalField);

		content.Children.Add(Caption("BONUS CODE"));

		var bonusField = new Grid
		{
			HeightRequest = 46,
			Margin = new Thickness(0, 5, 0, 0),
			ColumnDefinitions =
			{
				new ColumnDefinition(GridLength.Star),
				new ColumnDefinition(GridLength.Auto),
			},
		};
		var bonusBackground = new CssView();
		Grid.SetColumnSpan(bonusBackground, 2);
		bonusBackground.SetValue(ImageUtils.CssProperty, FieldCss);
		bonusField.Children.Add(bonusBackground);

		var bonusCode = new Label
		{
			Margin = new Thickness(12),
			TextColor = Colors.Black,
			FontSize = 16,
			VerticalOptions = LayoutOptions.Center,
		};
		Grid.SetColumn(bonusCode, 0);
		bonusCode.SetBinding(VisualElement.IsVisibleProperty, ConvertedBinding("BonusCode", new NullToFalseExtension(), scope, bonusCode, bonusField, content, scroll, layout, this));
		bonusCode.SetBinding(Label.TextProperty, new Binding("BonusCode"));
		bonusField.Children.Add(bonusCode);

		var removeBonus = new Label
		{
			Margin = new Thickness(0, 0, 12, 0),
			Text = "Remove",
			TextColor = warningColor,
			FontSize = 16,
			HorizontalOptions = LayoutOptions.End,
			VerticalOptions = LayoutOptions.Center,
		};
		Grid.SetColumn(removeBonus, 1);
		removeBonus.SetBinding(VisualElement.IsVisibleProperty, ConvertedBinding("BonusCode", new NullToFalseExtension(), scope, removeBonus, bonusField, content, scroll, layout, this));
		var removeBonusTap = new TapGestureRecognizer();
		removeBonusTap.SetBinding(TapGestureRecognizer.CommandProperty, ConvertedBinding("RemoveBonus", new ToCommandExtension(), scope, removeBonusTap, removeBonus, bonusField, content, scroll, layout, this));
		removeBonusTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding(".", source: BonusCodeEntry));
		removeBonus.GestureRecognizers.Add(removeBonusTap);
		bonusField.Children.Add(removeBonus);

		BonusCodeEntry.Margin = new Thickness(8, 0);
		BonusCodeEntry.SetBinding(VisualElement.IsVisibleProperty, ConvertedBinding("BonusCode", new NullToTrueExtension(), scope, BonusCodeEntry, bonusField, content, scroll, layout, this));
		Grid.SetColumn(BonusCodeEntry, 0);
		BonusCodeEntry.Placeholder = "Enter your bonus code";
		BonusCodeEntry.TextColor = Colors.Black;
		BonusCodeEntry.VerticalOptions = LayoutOptions.Center;
		bonusField.Children.Add(BonusCodeEntry);

		var applyBonus = new Label
		{
			Margin = new Thickness(0, 0, 12, 0),
			Text = "Apply",
			TextColor = accentColor,
			FontSize = 16,
			HorizontalOptions = LayoutOptions.End,
			VerticalOptions = LayoutOptions.Center,
		};
		Grid.SetColumn(applyBonus, 1);
		applyBonus.SetBinding(VisualElement.IsVisibleProperty, ConvertedBinding("BonusCode", new NullToTrueExtension(), scope, applyBonus, bonusField, content, scroll, layout, this));
		var applyBonusTap = new TapGestureRecognizer();
		applyBonusTap.SetBinding(TapGestureRecognizer.CommandProperty, ConvertedBinding("ApplyBonus", new ToCommandExtension(), scope, applyBonusTap, applyBonus, bonusField, content, scroll, layout, this));
		applyBonusTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("Text", source: BonusCodeEntry));
		applyBonus.GestureRecognizers.Add(applyBonusTap);
		bonusField.Children.Add(applyBonus);
		content.Children.Add(bonusField);

		var orderDetails = new Grid { Margin = new Thickness(0, 24, 0, 0), Padding = new Thickness(0) };
		orderDetails.Children.Add(new Label
		{
			Text = "Order details",
			TextColor = textColor,
			FontSize = 18,
			FontAttributes = FontAttributes.Bold,
			HorizontalOptions = LayoutOptions.Start,
			VerticalTextAlignment = TextAlignment.Center,
		});
		var showMore = new Label
		{
			Text = "Show more",
			TextColor = accentColor,
			FontSize = 16,
			HorizontalOptions = LayoutOptions.End,
			VerticalTextAlignment = TextAlignment.Center,
		};
		var showMoreTap = new TapGestureRecognizer();
		showMoreTap.SetBinding(TapGestureRecognizer.CommandProperty, ConvertedBinding("OpenOrderDetails", new ToCommandExtension(), scope, showMoreTap, showMore, orderDetails, content, scroll, layout, this));
		showMore.GestureRecognizers.Add(showMoreTap);
		orderDetails.Children.Add(showMore);
		content.Children.Add(orderDetails);

		var booksScroll = new ScrollView
		{
			Margin = new Thickness(0, 12, 0, 0),
			Padding = new Thickness(0, 0, 0, 12),
			Orientation = ScrollOrientation.Horizontal,
			HeightRequest = 144,
		};
		var books = new ItemsControl();
		books.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("Books"));

		var bookTemplate = new DataTemplate();
		var bookTemplateContent = new BookTemplate
		{
			parentValues = new object[] { bookTemplate, books, booksScroll, content, scroll, layout, this },
			root = this,
		};
		bookTemplate.LoadTemplate = bookTemplateContent.LoadDataTemplate;
		books.SetValue(ItemsControl.ItemTemplateProperty, bookTemplate);

		var booksLayout = new DataTemplate();
		var booksLayoutContent = new BooksLayoutTemplate
		{
			parentValues = new object[] { booksLayout, books, booksScroll, content, scroll, layout, this },
			root = this,
		};
		booksLayout.LoadTemplate = booksLayoutContent.LoadDataTemplate;
		books.SetValue(ItemsControl.ItemsLayoutProperty, booksLayout);

		booksScroll.Content = books;
		content.Children.Add(booksScroll);

		var total = new Grid { Margin = new Thickness(0, 30, 0, 0), Padding = new Thickness(0) };
		total.Children.Add(new Label
		{
			Text = "Our total offer",
			TextColor = textColor,
			FontSize = 16,
			HorizontalOptions = LayoutOptions.Start,
			VerticalOptions = LayoutOptions.Center,
		});
		var totalOffer = new Label
		{
			TextColor = Color.FromArgb("#333333"),
			FontSize = 20,
			HorizontalOptions = LayoutOptions.End,
			VerticalOptions = LayoutOptions.Center,
		};
		totalOffer.SetBinding(Label.TextProperty, new Binding("TotalOffer", stringFormat: "${0:0.00}"));
		total.Children.Add(totalOffer);
		content.Children.Add(total);

		var bonusDescription = new Label
		{
			Margin = new Thickness(0, 3, 0, 0),
			TextColor = Colors.Black,
			FontSize = 16,
			HorizontalTextAlignment = TextAlignment.End,
		};
		bonusDescription.SetBinding(VisualElement.IsVisibleProperty, ConvertedBinding("BonusCode", new NullToFalseExtension(), scope, bonusDescription, content, scroll, layout, this));
		bonusDescription.SetBinding(Label.TextProperty, new Binding("BonusDescription"));
		content.Children.Add(bonusDescription);

		var agreement = new StackLayout
		{
			Margin = new Thickness(0, 16, 0, 0),
			Orientation = StackOrientation.Horizontal,
			Padding = new Thickness(0),
			Spacing = 0,
			HorizontalOptions = LayoutOptions.Start,
		};
		var agreeCheckbox = new CheckboxImage { WidthRequest = 15, HeightRequest = 15 };
		agreeCheckbox.SetBinding(CheckboxImage.CheckedProperty, new Binding("IsAgree"));
		agreeCheckbox.SetBinding(CheckboxImage.ToggleCommandProperty, ConvertedBinding("ToggleAgree", new ToCommandExtension(), scope, agreeCheckbox, agreement, content, scroll, layout, this));
		agreeCheckbox.SetValue(CheckboxImage.TrueIconProperty, "checkbox_yes.png");
		agreeCheckbox.SetValue(CheckboxImage.FalseIconProperty, "checkbox_no.png");
		agreement.Children.Add(agreeCheckbox);

		var agreeText = new Label
		{
			Text = " I agree to the ",
			TextColor = textColor,
			FontSize = 16,
			VerticalOptions = LayoutOptions.Center,
		};
		var agreeTextTap = new TapGestureRecognizer();
		agreeTextTap.SetBinding(TapGestureRecognizer.CommandProperty, ConvertedBinding("ToggleAgree", new ToCommandExtension(), scope, agreeTextTap, agreeText, agreement, content, scroll, layout, this));
		agreeText.GestureRecognizers.Add(agreeTextTap);
		agreement.Children.Add(agreeText);

		var policy = new Label
		{
			Text = "Book Selling Policy",
			TextColor = warningColor,
			FontSize = 16,
			VerticalOptions = LayoutOptions.Center,
		};
		var policyTap = new TapGestureRecognizer();
		policyTap.SetBinding(TapGestureRecognizer.CommandProperty, ConvertedBinding("OpenTerms", new ToCommandExtension(), scope, policyTap, policy, agreement, content, scroll, layout, this));
		policy.GestureRecognizers.Add(policyTap);
		agreement.Children.Add(policy);
		content.Children.Add(agreement);

		var sellButton = new ButtonPrimary { Margin = new Thickness(0, 30, 0, 16) };
		sellButton.SetValue(ButtonPrimary.TextProperty, "Sell books");
		sellButton.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsAgree"));
		sellButton.HeightRequest = 48;
		sellButton.SetBinding(ButtonPrimary.CommandProperty, ConvertedBinding("SellBooks", new ToCommandExtension(), scope, sellButton, content, scroll, layout, this));
		content.Children.Add(sellButton);

		scroll.Content = content;
		layout.Children.Add(scroll);

		var shadow = new Grid
		{
			InputTransparent = true,
			VerticalOptions = LayoutOptions.Start,
			HeightRequest = 12,
		};
		Grid.SetRow(shadow, 2);
		foreach (var height in new double[] { 3, 6, 9, 12 })
		{
			shadow.Children.Add(new BoxView
			{
				Margin = new Thickness(0),
				Color = shadowColor,
				HeightRequest = height,
				VerticalOptions = LayoutOptions.Start,
			});
		}
		layout.Children.Add(shadow);

		var loading = new Loading();
		Grid.SetRowSpan(loading, 3);
		loading.SetBinding(VisualElement.IsVisibleProperty, new Binding("Loading"));
		layout.Children.Add(loading);

		Content = layout;
	}

	private static Image ResourceImage(string resource, double size)
	{
		var image = new Image { WidthRequest = size, HeightRequest = size };
		image.SetValue(ImageUtils.ResourceProperty, resource);
		return image;
	}

	/// <summary>
	/// Runs a converter markup extension outside XAML by giving it a service provider whose target
	/// chain is the new binding followed by the given parents, innermost first, with the same name
	/// scope at every level.
	/// </summary>
	private static Binding ConvertedBinding(string path, IMarkupExtension converterExtension, INameScope scope, params object[] parents)
	{
		var binding = new Binding(path);
		var targetAndParents = new object[parents.Length + 1];
		targetAndParents[0] = binding;
		parents.CopyTo(targetAndParents, 1);
		var scopes = Enumerable.Repeat(scope, targetAndParents.Length + 1).ToArray();
		var valueTarget = new SimpleValueTargetProvider(targetAndParents, typeof(BindingExtension).GetRuntimeProperty("Converter"), scopes, false);
		var services = new XamlServiceProvider();
		services.Add(typeof(IProvideValueTarget), valueTarget);
		services.Add(typeof(IReferenceProvider), valueTarget);
		binding.Converter = (IValueConverter)converterExtension.ProvideValue(services);
		return binding;
	}
}
