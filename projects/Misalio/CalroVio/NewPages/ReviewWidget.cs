/*
 * Draws a rating dialog over a translucent dark fade. It holds a picture, a heading, a prompt, a
 * row of five star buttons, Submit and Not now. A star click records the rating, repaints the
 * stars and enables Submit; until then Submit has the disabled style and no click action. The
 * owner supplies NotNowAction and SubmitAction and reads StarCount. Both actions are read at click
 * time through null-conditional calls, so they may be assigned or replaced after construction, and
 * an unset action does nothing.
 */
using Widgets.Core;
using Widgets.Ext;

namespace CalroVio.NewPages
{
    internal class ReviewWidget : OverflowWidget
    {
        private readonly IImage _goldStar;
        private readonly IImage _greyStar;
        private readonly ButtonWidget _submitButton;

        public Action NotNowAction;
        public Action SubmitAction;

        /// <summary>
        /// Reads -1 until the first star click; afterwards it is the clicked star's rating from 1
        /// to 5.
        /// </summary>
        public int StarCount => _selectedStars;

        private readonly List<ButtonWidget> _starsList = new();
        private int _selectedStars = -1;

        public ReviewWidget(ImageRepository imageRepository)
        {
            _goldStar = imageRepository.GetImage("ui2.rate_star_gold.png");
            _greyStar = imageRepository.GetImage("ui2.rate_star_grey.png");

            var fade = new BorderWidget
            {
                FillColor = new RgbaColor(0, 0, 0, 89),
            };

            var background = new BorderWidget
            {
                FillColor = RgbaColor.White,
                Radius = 15,
            };

            var tom = new ImageWidget
            {
                LayoutParams = new LayoutParams()
                    .WithSize(143, 147)
                    .WithTop(26),
                Image = imageRepository.GetImage("ui2.review_box_tom.png"),
            };

            var heading = new TextWidget
            {
                LayoutParams = new LayoutParams()
                    .WithHeight(40)
                    .WithTop(197),
                Text = "Enjoying our App?",
                TextSize = 20,
                TextColor = new RgbaColor(51, 51, 51),
                VerticalTextAlignment = TextAlignment.start,
            };

            var subheading = new TextWidget
            {
                LayoutParams = new LayoutParams()
                    .WithHeight(40)
                    .WithTop(233),
                Text = "Please rate it.",
                TextSize = 16,
                TextColor = new RgbaColor(102, 102, 102),
                VerticalTextAlignment = TextAlignment.start,
            };

            // i runs 1 to 5 so each star's value is its rating. Copying it into index gives each
            // lambda its own value, because the shared loop variable would be 6 by the time any
            // star is clicked.
            for (int i = 1; i <= 5; i++)
            {
                var index = i;
                var star = new ButtonWidget
                {
                    Icon = _greyStar,
                    ClickAction = () => OnStarClicked(index),
                };
                _starsList.Add(star);
            }

            var starsLayout = new HorizontalGridWidget
            {
                Widgets = _starsList.ToImmutableList<AWidget>(),
                LayoutParams = new LayoutParams()
                    .WithHeight(34)
                    .WithTop(279)
                    .WithLeft(49)
                    .WithRight(49),
            };

            // Built with the disabled style and no click action; OnStarClicked attaches both once
            // a rating exists.
            _submitButton = new ButtonWidget
            {
                StyleId = MisalioTheme.PrimaryDisabledStyle,
                Text = "Submit",
                LayoutParams = new LayoutParams()
                    .WithHeight(48)
                    .WithTop(337)
                    .WithLeft(16)
                    .WithRight(16)
            };

            var notNowButton = new ButtonWidget
            {
                StyleId = MisalioTheme.SecondaryStyle,
                Text = "Not now",
                ClickAction = () => NotNowAction?.Invoke(),
                LayoutParams = new LayoutParams()
                    .WithHeight(48)
                    .WithTop(401)
                    .WithLeft(16)
                    .WithRight(16)
            };

            // Fixed 300 by 465 card; children are placed by top offsets running from 26 for the
            // picture to 401 plus 48 for Not now, ending at 449.
            var contentPanel = new OverflowWidget
            {
                LayoutParams = new LayoutParams()
                    .WithSize(300, 465),

                Widgets = (
                    background,
                    tom,
                    heading,
                    subheading,
                    (starsLayout,
                    _submitButton,
                    notNowButton)
                ),
            };

            Widgets = (fade, contentPanel);

            Gestures.Add(new SimpleClickGesture(null));
        }

        /// <summary>
        /// Stars at list positions below index turn gold and the rest grey. For example, clicking
        /// the third star (index 3) makes positions 0, 1 and 2 gold and 3 and 4 grey.
        /// </summary>
        private void OnStarClicked(int index)
        {
            _selectedStars = index;

            for (int i = 0; i < _starsList.Count; i++)
            {
                _starsList[i].Icon = i < index ? _goldStar : _greyStar;
            }

            _submitButton.StyleId = MisalioTheme.PrimaryStyle;
            // Reassigned on every star click; each assignment does the same thing, so repeated
            // clicks leave one working Submit action.
            _submitButton.ClickAction = () =>
            {
                SubmitAction?.Invoke();
            };
        }
    }
}
