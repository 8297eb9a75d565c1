/*
 * Builds a hidden full-screen overlay that tells the user there is no internet connection. It puts
 * a white background under a vertical stack of an image, a semi-bold two-line heading, an
 * explanatory paragraph and an OK button. The overlay starts invisible, so a caller must set
 * Visible to true to show it. The OK button hides it again.
 */
using Widgets.Core;
using Widgets.Ext;

namespace CalroVio.NewPages
{
    internal class NoInternetWidget : OverflowWidget
    {
        public NoInternetWidget(ImageRepository imageRepository)
        {
            // Starts hidden and nothing in this class shows it, so visibility is left to whoever
            // owns the widget.
            Visible = false;

            var background = new BorderWidget
            {
                FillColor = RgbaColor.White,
            };

            var image = new ImageWidget
            {
                Image = imageRepository.GetImage("no_internet.png"),
                ImageAlignment = ImageAlignment.bottom_center,
                LayoutParams = new LayoutParams()
                    .WithSize(150, 150)
                    .WithBottom(10),
            };

            var text1 = new TextWidget
            {
                Multiline = true,
                Text = "No internet\nconnection available",
                TextColor = new RgbaColor(51, 51, 51),
                FontSize = 20,
                Font = imageRepository.OpenSans600,
                LayoutParams = new LayoutParams()
                    .WithSize(300, 55),
            };

            var text2 = new TextWidget
            {
                Text = "Your device is not connected to the internet, please make sure your connection is working.",
                TextColor = new RgbaColor(102, 102, 102),
                Multiline = true,
                FontSize = 16,
                LayoutParams = new LayoutParams()
                    .WithSize(300, 64),
            };

            // Every child in the stack shares the 300 width, while heights differ per item and
            // Spacing adds 20 between them.
            var okButton = new ButtonWidget
            {
                Text = "OK",
                TextColor = RgbaColor.White,
                BorderFillColor = ImageRepository.ColorBlueMain,
                BorderRadius = 6,
                LayoutParams = new LayoutParams()
                    .WithSize(300, 48),
                ClickAction = () =>
                {
                    // Visible here belongs to the overlay, not the button, so OK dismisses the
                    // whole widget.
                    Visible = false;
                },
            };

            var contentPanel = new VerticalStackWidget
            {
                Spacing = 20,
                Widgets = (image, text1, text2, okButton),
            };

            Widgets = (background, contentPanel);

            Gestures.Add(new SimpleClickGesture(null));
        }
    }
}
