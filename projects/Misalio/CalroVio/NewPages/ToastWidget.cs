/*
 * Shows a message over a translucent fade as a pill-shaped white panel holding up to three lines:
 * black text, then green, then red. The green and red lines use the semi-bold font. Set fills the
 * three texts and calls Hug, which stacks the non-empty lines, sizes the panel around the widest
 * one and rounds its ends.
 */
using System;
using Widgets.Core;
using Widgets.Ext;

namespace CalroVio.NewPages
{
    internal class ToastWidget : OverflowWidget
    {
        private readonly BorderWidget _white;
        private readonly TextWidget _black;
        private readonly TextWidget _red;
        private readonly TextWidget _green;
        private readonly OverflowWidget _panel;
        private readonly ImageRepository _imageRepository;

        public ToastWidget(ImageRepository imageRepository)
        {
            _imageRepository = imageRepository;

            var fade = new BorderWidget
            {
                FillColor = new RgbaColor(0, 0, 0, 89),
            };

            _white = new BorderWidget
            {
                FillColor = RgbaColor.White,
            };

            _black = new TextWidget
            {
                TextColor = new RgbaColor(0, 0, 0),
                LayoutParams = new LayoutParams().WithTop(0),
            };

            _red = new TextWidget
            {
                TextColor = RgbaColor.FromRgb(0xDB4437),
                Font = imageRepository.OpenSans600,
                LayoutParams = new LayoutParams().WithTop(0),
            };

            _green = new TextWidget
            {
                TextColor = RgbaColor.FromRgb(0x4EB25F),
                Font = imageRepository.OpenSans600,
                LayoutParams = new LayoutParams().WithTop(0),
            };

            _panel = new OverflowWidget
            {
                Widgets = (_white, _black, _red, _green),
                LayoutParams = new LayoutParams()
            };

            Widgets = (fade, _panel);
        }

        /// <summary>
        /// Any argument may be null or empty; that line is then skipped by Hug and takes no space.
        /// </summary>
        public void Set(string black, string green, string red)
        {
            _black.Text = black;
            _green.Text = green;
            _red.Text = red;
            Hug();
        }

        private void Hug()
        {
            var maxWidth = 0f;
            var top = 10f;

            void HugInternal(TextWidget text)
            {
                // A skipped line keeps whatever LayoutParams it had from an earlier Set.
                if (!string.IsNullOrEmpty(text.Text))
                {
                    var textSize = _imageRepository.MeasureText(text);
                    text.LayoutParams
                        .WithTop(top)
                        .WithHeight(textSize.Item2);
                    maxWidth = Math.Max(maxWidth, textSize.Item1);
                    top += textSize.Item2;
                }
            }

            HugInternal(_black);
            HugInternal(_green);
            HugInternal(_red);

            top += 10;
            maxWidth += 30;

            // Half the final height makes both ends of the panel fully round.
            _white.Radius = top / 2;

            // Width adds the full height, the two end-cap radii together, on top of the 30 of
            // horizontal padding, so text does not run into the rounded ends.
            _panel.LayoutParams
                .WithSize(maxWidth + top, top);
            // The toast is laid out first, then the panel, so the panel's children are placed
            // against its new size.
            Layout();

            _panel.Layout();
        }
    }
}
