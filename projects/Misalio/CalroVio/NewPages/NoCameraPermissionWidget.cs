/*
 * Shows a grey overlay panel, 152 high and 280 from the top, with a "No camera permissions"
 * message and a button that calls the openSettings callback, which the home page forwards to its
 * listener to open system settings; the page makes it visible whenever camera permission is not
 * granted.
 */
using System;
using Widgets.Core;
using Widgets.Ext;
using Color = Widgets.Core.RgbaColor;

namespace CalroVio.NewPages
{
    class NoCameraPermissionWidget : OverflowWidget
    {
        public NoCameraPermissionWidget(ImageRepository imageRepository, Action openSettings)
        {
            BorderWidget bg = new BorderWidget { FillColor = new Color(204, 204, 204, 255) };

            TextWidget text = new TextWidget
            {
                Text = "No camera permissions",
                TextColor = new Color(0, 0, 0, 204),
                FontSize = 18,
                Font = imageRepository.OpenSans600
            };

            ButtonWidget button = new ButtonWidget
            {
                Text = "Open settings",
                TextColor = Color.White,
                BorderFillColor = ImageRepository.ColorBlueMain,
                BorderRadius = 6,
                LayoutParams = new LayoutParams().WithHeight(48),
                ClickAction = openSettings
            };

            VerticalGridWidget panel = new VerticalGridWidget
            {
                Widgets = new AWidget[] { text, button },
                Padding = 20,
                Spacing = 16
            };

            AWidget mainPanel = new OverflowWidget
            {
                Widgets = new AWidget[] { bg, panel },
                LayoutParams = new LayoutParams().WithHeight(152).WithTop(280)
            };

            Widgets = mainPanel;
        }
    }
}
