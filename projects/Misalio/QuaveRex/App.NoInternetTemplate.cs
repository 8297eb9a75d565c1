/*
 * Builds the content for a no-internet screen: an opaque white Grid holding one centred
 * StackLayout with an image, a bold title, a grey message and an OK button, stacked in that order.
 * The OK button takes its Command from the templated parent, so the Grid is meant to serve as
 * ControlTemplate content whose host supplies the command that OK runs. Each call returns a new,
 * separate view tree. The static Icon property can be read and set from anywhere in the app.
 */
using Misalio.Views;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace QuaveRex
{
	public partial class App : Application
	{
        public static ImageSource? Icon { get; set; }

        internal static Grid CreateNoInternetTemplateContent()
        {
            var image = new Image
            {
                Margin = new Thickness(10),
                WidthRequest = 150,
                HeightRequest = 150
            };
            // The image file is assigned through the ImageUtils.ResourceProperty attached property
            // instead of the Image.Source property.
            image.SetValue(Utils.ImageUtils.ResourceProperty, "no_internet.png");

            var titleLabel = new Label
            {
                Text = "No internet connection available",
                TextColor = new Color(0.2f, 0.2f, 0.2f, 1f),
                FontSize = 20,
                FontAttributes = FontAttributes.Bold,
                WidthRequest = 300,
                HeightRequest = 48,
                Margin = new Thickness(0, 20),
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };

            var messageLabel = new Label
            {
                Text = "Your device is not connected to the internet, please make sure your connection is working.",
                TextColor = new Color(0.4f, 0.4f, 0.4f, 1f),
                FontSize = 16,
                WidthRequest = 300,
                HeightRequest = 64,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(0, 0, 0, 20),
                VerticalOptions = LayoutOptions.Center
            };

            var okButton = new ButtonPrimary
            {
                WidthRequest = 300,
                HeightRequest = 48
            };
            okButton.SetValue(ButtonPrimary.TextProperty, "OK");
            // A TemplatedParent binding resolves only once the Grid is applied as a template;
            // until then the button has no command.
            okButton.SetBinding(ButtonPrimary.CommandProperty, new Binding("Command", source: RelativeBindingSource.TemplatedParent));

            // With Spacing set to 0, the gaps come only from margins: 10 around the image, 20
            // above and below the title, and 20 under the message.
            var stackLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                Spacing = 0
            };
            stackLayout.Children.Add(image);
            stackLayout.Children.Add(titleLabel);
            stackLayout.Children.Add(messageLabel);
            stackLayout.Children.Add(okButton);

            // The opaque white background fills the whole Grid area behind the centred stack.
            var grid = new Grid
            {
                BackgroundColor = new Color(1f, 1f, 1f, 1f),
                Margin = new Thickness(0)
            };
            grid.Children.Add(stackLayout);
            return grid;
        }
    }
}
