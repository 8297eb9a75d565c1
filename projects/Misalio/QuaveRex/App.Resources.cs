/*
 * Builds the app's resources in code: merged XAML dictionaries, implicit template styles, and
 * Android keyboard-resize mode.
 */
using Misalio.Views;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.PlatformConfiguration;
using Microsoft.Maui.Controls.PlatformConfiguration.AndroidSpecific;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Graphics;
using System;
namespace QuaveRex
{
	public partial class App : Microsoft.Maui.Controls.Application
	{
		/// <summary>
		/// Styles added without a key apply implicitly to every control of their target type.
		/// </summary>
		private void InitializeComponent()
		{
			var resources = new ResourceDictionary();
			Resources = resources;

			var colors = new ResourceDictionary();
			colors.SetAndLoadSource(new Uri("Resources/Styles/Colors.xaml;assembly=QuaveRex.Droid", UriKind.RelativeOrAbsolute), "Resources/Styles/Colors.xaml", typeof(App).Assembly, null);
			resources.MergedDictionaries.Add(colors);

			var styles = new ResourceDictionary();
			styles.SetAndLoadSource(new Uri("Resources/Styles/Styles.xaml;assembly=QuaveRex.Droid", UriKind.RelativeOrAbsolute), "Resources/Styles/Styles.xaml", typeof(App).Assembly, null);
			resources.MergedDictionaries.Add(styles);

			var labelStyle = new Style(typeof(Label));
			labelStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Microsoft.Maui.Graphics.Colors.Black });
			resources.Add(labelStyle);

			var textBoxStyle = new Style(typeof(TextBox));
			textBoxStyle.Setters.Add(new Setter { Property = TemplatedView.ControlTemplateProperty, Value = new ControlTemplate(new TextBoxTemplate { root = this }.LoadDataTemplate) });
			resources.Add(textBoxStyle);

			var pickerButtonStyle = new Style(typeof(PickerButton));
			pickerButtonStyle.Setters.Add(new Setter { Property = TemplatedView.ControlTemplateProperty, Value = new ControlTemplate(new PickerButtonTemplate { root = this }.LoadDataTemplate) });
			resources.Add(pickerButtonStyle);

			var pickerDialogStyle = new Style(typeof(PickerDialog));
			pickerDialogStyle.Setters.Add(new Setter { Property = TemplatedView.ControlTemplateProperty, Value = new ControlTemplate(new PickerDialogTemplate { root = this }.LoadDataTemplate) });
			resources.Add(pickerDialogStyle);

			var borderSecondaryStyle = new Style(typeof(BorderSecondary));
			borderSecondaryStyle.Setters.Add(new Setter { Property = TemplatedView.ControlTemplateProperty, Value = new ControlTemplate(new BorderSecondaryTemplate { root = this }.LoadDataTemplate) });
			resources.Add(borderSecondaryStyle);

			var buttonSecondaryStyle = new Style(typeof(ButtonSecondary));
			buttonSecondaryStyle.Setters.Add(new Setter { Property = TemplatedView.ControlTemplateProperty, Value = new ControlTemplate(new ButtonSecondaryTemplate { root = this }.LoadDataTemplate) });
			resources.Add(buttonSecondaryStyle);

			var buttonPrimaryStyle = new Style(typeof(ButtonPrimary));
			buttonPrimaryStyle.Setters.Add(new Setter { Property = TemplatedView.ControlTemplateProperty, Value = new ControlTemplate(new ButtonPrimaryTemplate { root = this }.LoadDataTemplate) });
			resources.Add(buttonPrimaryStyle);

			resources.Add("StepperBackgroundCssArray", new object[] {
				"background:#F2F2F2;border-radius:3px;",
				"background:#F2F5FA;border-radius:3px;"});
			resources.Add("StepperButtonColorArray", new object[] {
				Color.FromArgb("#52BEFF"),
				Color.FromArgb("#C1C1C1")});

			var checkboxImageStyle = new Style(typeof(CheckboxImage));
			checkboxImageStyle.Setters.Add(new Setter { Property = TemplatedView.ControlTemplateProperty, Value = new ControlTemplate(new CheckboxImageTemplate { root = this }.LoadDataTemplate) });
			resources.Add(checkboxImageStyle);

			var loadingStyle = new Style(typeof(Loading));
			loadingStyle.Setters.Add(new Setter { Property = TemplatedView.ControlTemplateProperty, Value = new ControlTemplate(new LoadingTemplate { root = this }.LoadDataTemplate) });
			resources.Add(loadingStyle);

			var loadingWithTextStyle = new Style(typeof(LoadingWithText));
			loadingWithTextStyle.Setters.Add(new Setter { Property = TemplatedView.ControlTemplateProperty, Value = new ControlTemplate(new LoadingWithTextTemplate { root = this }.LoadDataTemplate) });
			resources.Add(loadingWithTextStyle);

			var noInternetStyle = new Style(typeof(NoInternet));
			noInternetStyle.Setters.Add(new Setter { Property = TemplatedView.ControlTemplateProperty, Value = new ControlTemplate(new NoInternetTemplate { root = this }.LoadDataTemplate) });
			resources.Add(noInternetStyle);

			On<Microsoft.Maui.Controls.PlatformConfiguration.Android>().SetWindowSoftInputModeAdjust(WindowSoftInputModeAdjust.Resize);
			UserAppTheme = AppTheme.Light;
		}
	}
}
