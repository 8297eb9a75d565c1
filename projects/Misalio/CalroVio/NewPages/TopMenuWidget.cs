/*
 * Builds the blue top bar with a title, a flash toggle on the left and a cart control on the
 * right. Its height grows by the platform's top safe-area inset. The cart shows either a plain
 * icon button when empty or a white pill with icon, red count badge and price, and UpdateCart
 * swaps and resizes these. UpdateCart can animate the pill's width; a running update counter lets
 * a newer call stop an older animation from writing the width.
 */
using Widgets.Core;
using Widgets.Ext;

namespace CalroVio.NewPages
{
    internal class TopMenuWidget : OverflowWidget
    {
        public const float ContentHeight = 44f;

        private readonly ImageRepository _imageRepository;
        private readonly ButtonWidget _cartEmpty;
        private readonly OverflowWidget _cartFull;
        private readonly TextWidget _count;
        private readonly TextWidget _price;
        private int _cartUpdates;

        public TopMenuWidget(ImageRepository imageRepository, Services.IPlatformInfo platformInfo, string title, Action toggleFlash, Action openCart)
        {
            _imageRepository = imageRepository;

            // Bar height is 44 plus this inset, and its content is anchored to the bottom so it
            // sits below the inset area.
            var top = (float)platformInfo.SafeAreaInsetsTop;

            // Shifting the rounded background up by its own radius of 6 pushes the top corners off
            // the bar, so only the bottom corners show rounded.
            var background = new BorderWidget
            {
                FillColor = new RgbaColor(0x52, 0xBE, 0xFF),
                Radius = 6,
                LayoutParams = new LayoutParams()
                    .WithTop(-6),
            };

            var titleWidget = new TextWidget
            {
                Text = title,
                TextColor = RgbaColor.White,
                FontSize = 17,
                Font = imageRepository.OpenSans600,
                LayoutParams = new LayoutParams()
                    .WithHeight(ContentHeight)
                    .WithBottom(0),
            };

            var flashButton = new ButtonWidget
            {
                Icon = imageRepository.GetImage("flash_white.png"),
                IconSize = new Vector2(24, 24),
                LayoutParams = new LayoutParams()
                    .WithSize(ContentHeight, ContentHeight)
                    .WithBottom(0)
                    .WithLeft(0),
                ClickAction = toggleFlash,
            };

            _cartEmpty = new ButtonWidget
            {
                Icon = imageRepository.GetImage("tab_cart_white.png"),
                IconSize = new Vector2(24, 24),
                LayoutParams = new LayoutParams()
                    .WithSize(ContentHeight, ContentHeight)
                    .WithBottom(0)
                    .WithRight(0),
                ClickAction = openCart,
            };

            // Sized by the pill, this makes a tap anywhere on the full cart open the cart, the
            // same as the empty-cart icon.
            var whiteBackground = new ButtonWidget
            {
                BorderFillColor = RgbaColor.White,
                BorderRadius = 12,
                ClickAction = openCart,
            };

            var cartIcon = new ImageWidget
            {
                Image = imageRepository.GetImage("tab_cart_blue2.png"),
                LayoutParams = new LayoutParams()
                    .WithSize(24, 24)
                    .WithLeft(4),
            };

            // A 14 by 14 box with radius 7 renders as a circle behind the count.
            var countBackground = new BorderWidget
            {
                FillColor = new RgbaColor(0xDC, 0x4E, 0x41),
                Radius = 7,
                LayoutParams = new LayoutParams()
                    .WithSize(14, 14)
                    .WithLeft(17)
                    .WithBottom(15),
            };

            _count = new TextWidget
            {
                TextColor = RgbaColor.White,
                FontSize = 9,
                Font = imageRepository.OpenSans600,
                LayoutParams = new LayoutParams()
                    .WithSize(24, 24)
                    .WithLeft(12)
                    .WithBottom(10),
            };

            _price = new TextWidget
            {
                TextColor = new RgbaColor(0x52, 0xBE, 0xFF),
                FontSize = 14,
                Font = imageRepository.OpenSans600,
                HorizontalTextAlignment = TextAlignment.start,
                LayoutParams = new LayoutParams()
                    .WithLeft(33)
            };

            // Starts hidden at 31 by 31; UpdateCart sets its width from the measured price.
            _cartFull = new OverflowWidget
            {
                Visible = false,
                Widgets = (whiteBackground, cartIcon, _price, countBackground, _count),
                LayoutParams = new LayoutParams()
                    .WithSize(31, 31)
                    .WithBottom(8)
                    .WithRight(11)
            };

            LayoutParams = new LayoutParams()
                .WithHeight(ContentHeight + top)
                .WithTop(0);

            Widgets = (background, titleWidget, flashButton, _cartEmpty, _cartFull);

            // Starts the bar in the empty-cart state and brings the update counter to 1.
            UpdateCart(0, 0, false);
        }

        public void UpdateCart(int count, double price, bool animated)
        {
            // Every call bumps the counter, including count 0, so any animation started by an
            // earlier call stops resizing the pill.
            var update = ++_cartUpdates;
            // A zero count shows the empty icon and leaves the old count and price text untouched;
            // any other count, negative included, takes the full-cart path.
            if (count == 0)
            {
                _cartEmpty.Visible = true;
                _cartFull.Visible = false;
                return;
            }

            // Animation only runs when the pill is appearing from hidden; if it is already shown
            // the width jumps straight to the new value.
            if (_cartFull.Visible)
            {
                animated = false;
            }

            _count.Text = count.ToString();
            // Two decimals after a dollar sign, so 12.5 becomes "$12.50", with the decimal
            // separator taken from the current culture.
            _price.Text = $"${price:0.00}";

            _cartEmpty.Visible = false;
            _cartFull.Visible = true;

            // 31 matches the pill's collapsed width, which is its size whenever it appears.
            var oldWidth = 31;
            // 33 is the price's left offset and 6 is right padding, so a price measuring 40 wide
            // gives a width of 79.
            var newWidth = 33 + _imageRepository.MeasureText(_price).Item1 + 6;

            if (!animated)
            {
                _cartFull.LayoutParams.WithWidth(newWidth);
                Layout();
                return;
            }

            // Grows the width from 31 to newWidth over 400 ms with EaseOutBack, which briefly
            // overshoots the target before settling.
            new Animation()
                .WithDuration(400)
                .WithBounds(oldWidth, newWidth)
                .WithEasing(Animation.EaseOutBack)
                .WithBegin(() =>
                {

                })
                .WithCallback((width) =>
                {
                    // A later UpdateCart call has changed the counter, so this older animation
                    // stops writing the width.
                    if (update != _cartUpdates)
                        return;
                    // The cast truncates the animated value to whole units.
                    _cartFull.LayoutParams.WithWidth((int)width);
                    Layout();
                })
                .Play();
        }
    }
}
