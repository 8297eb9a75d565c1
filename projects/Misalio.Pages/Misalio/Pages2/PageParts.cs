/*
 * Static builders that the pages compose their layouts from. PageGrid makes the three-row grid
 * (header, step line, body), sets it as the page content and binds the hardware back key to the
 * close action; Overlay then stacks full-page views on that grid. Commands are bound by path
 * through ToCommandExtension, so view models expose plain Action delegates rather than commands.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Misalio.Views;
using Utils;

namespace Misalio.Pages2
{
    /// <summary> What the pages' InitializeComponent methods build alike. </summary>
    internal static class PageParts
    {
        public static readonly Color TextColor = Color.FromArgb("#CC000000");
        public static readonly Color AccentColor = Color.FromArgb("#52BEFF");
        public static readonly Color WarningColor = Color.FromArgb("#DB4437");

        /// <summary>
        /// The converter wraps an Action or Action&lt;object&gt; found at the path in a Command;
        /// any other value becomes null, which leaves the control without a command.
        /// </summary>
        public static Binding CommandBinding(string path) => new Binding(path, converter: new ToCommandExtension());

        /// <summary> Header with the back arrow, the step line (step 0: none) and the page's body under them. </summary>
        public static Grid PageGrid(ContentPage page, string title, string closePath, int step, View body)
        {
            page.BackgroundColor = Colors.White;
            // The back key runs the same close action as the back arrow.
            page.SetBinding(PageUtils.HardwareBackCommandProperty, CommandBinding(closePath));

            // Rows are 44 for the header, then 39 for the step line (0 when step is 0), and the
            // rest for the body; step 2 gives 44, 39, star.
            var layout = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition(new GridLength(44)),
                    new RowDefinition(new GridLength(step == 0 ? 0 : 39)),
                    new RowDefinition(GridLength.Star),
                },
            };

            var header = new Grid();
            header.Children.Add(new Label
            {
                Text = title,
                FontSize = 17,
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
            });
            var back = ResourceImage("view_arrow_back.png", 30);
            back.Margin = new Thickness(7);
            back.HorizontalOptions = LayoutOptions.Start;
            header.Children.Add(Tappable(back, closePath));
            layout.Children.Add(header);

            if (step > 0)
            {
                var steps = new StackLayout
                {
                    Spacing = 5,
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                };
                Grid.SetRow(steps, 1);
                // Each step gets an icon, and steps 2 and 3 also get a 60-wide connector before
                // it; only the current step's icon and its incoming connector are blue. For step 2
                // that gives gray icon 1, blue line, blue icon 2, gray line, gray icon 3.
                for (var i = 1; i <= 3; i++)
                {
                    if (i > 1)
                        steps.Children.Add(new BoxView { WidthRequest = 60, HeightRequest = 1, VerticalOptions = LayoutOptions.Center, Color = i == step ? AccentColor : Color.FromArgb("#33000000") });
                    steps.Children.Add(ResourceImage($"step{i}_{(i == step ? "blue" : "gray")}.png", 27));
                }
                layout.Children.Add(steps);
            }

            // The body is added before the shadow, so the shadow draws on top of it.
            Grid.SetRow(body, 2);
            layout.Children.Add(body);

            // тень под шапкой
            var shadow = new Grid { InputTransparent = true, VerticalOptions = LayoutOptions.Start, HeightRequest = 12 };
            Grid.SetRow(shadow, 2);
            // Four nearly transparent boxes of heights 3, 6, 9 and 12 overlap from the top of the
            // body row, so the top 3 units are covered four times and the lowest 3 once, which
            // gives a fade; InputTransparent lets taps through.
            foreach (var height in new double[] { 3, 6, 9, 12 })
                shadow.Children.Add(new BoxView { Margin = new Thickness(0), Color = Color.FromArgb("#01000000"), HeightRequest = height, VerticalOptions = LayoutOptions.Start });
            layout.Children.Add(shadow);

            page.Content = layout;
            return layout;
        }

        /// <summary> A view over the whole page, shown while the view model's flag is on. </summary>
        public static T Overlay<T>(Grid layout, T view, string visiblePath) where T : View
        {
            // Spanning all three rows and added after the body, the view covers the header, step
            // line and body when it is visible.
            Grid.SetRowSpan(view, 3);
            view.SetBinding(VisualElement.IsVisibleProperty, new Binding(visiblePath));
            layout.Children.Add(view);
            return view;
        }

        public static StackLayout Body(params View[] views)
        {
            // The bottom padding of 60 leaves room under the last view; checkout steps 1 and 2
            // replace this padding with one that has 260 at the bottom.
            var body = new StackLayout { Padding = new Thickness(15, 0, 15, 60), Spacing = 10 };
            foreach (var view in views)
                body.Children.Add(view);
            return body;
        }

        public static Label Heading(string text) => new Label
        {
            Text = text,
            TextColor = TextColor,
            Margin = new Thickness(0, 20, 0, 0),
            FontSize = 20,
            FontAttributes = FontAttributes.Bold,
            HorizontalOptions = LayoutOptions.Start,
        };

        public static Label BoundLabel(string path, string format = null, double fontSize = 14)
        {
            var label = new Label { TextColor = TextColor, FontSize = fontSize };
            // format is a StringFormat such as ${0:0.00}, so a value of 12.5 reads $12.50.
            label.SetBinding(Label.TextProperty, new Binding(path, stringFormat: format));
            return label;
        }

        public static Label EarnLine()
        {
            // Hidden unless ShowLastStepEarn; a TotalPrice of 40 reads "Last step to earn $40.00".
            var label = BoundLabel("TotalPrice", "Last step to earn ${0:0.00}", 16);
            label.Margin = new Thickness(0, 20, 0, 0);
            label.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowLastStepEarn"));
            return label;
        }

        public static TextBox Field(string label, string path, string placeholder, Keyboard keyboard = null, bool isPassword = false)
        {
            var field = new TextBox { Label = label, Placeholder = placeholder, Keyboard = keyboard, IsPassword = isPassword };
            field.SetBinding(TextBox.TextProperty, new Binding(path));
            return field;
        }

        public static ButtonPrimary PrimaryButton(string text, string commandPath, Thickness margin)
        {
            var button = new ButtonPrimary { Text = text, Margin = margin, HeightRequest = 48 };
            button.SetBinding(ButtonPrimary.CommandProperty, CommandBinding(commandPath));
            return button;
        }

        public static Label Link(string text, string commandPath) => Tappable(new Label
        {
            Text = text,
            TextColor = AccentColor,
            FontSize = 16,
            HorizontalOptions = LayoutOptions.Center,
        }, commandPath);

        public static T Tappable<T>(T view, string commandPath, object parameter = null) where T : View
        {
            // The parameter is fixed when the recognizer is built and is passed to the command on
            // each tap, reaching Action<object> delegates.
            var tap = new TapGestureRecognizer { CommandParameter = parameter };
            tap.SetBinding(TapGestureRecognizer.CommandProperty, CommandBinding(commandPath));
            view.GestureRecognizers.Add(tap);
            return view;
        }

        public static Image ResourceImage(string resource, double size)
        {
            var image = new Image { WidthRequest = size, HeightRequest = size, VerticalOptions = LayoutOptions.Center };
            ImageUtils.SetResource(image, resource);
            return image;
        }

        /// <summary> A book in a list: its cover and the details beside it. </summary>
        public static Grid BookRow(View details)
        {
            // The cover takes the 80-wide first column at 80 by 100; the details fill the rest, 12
            // units away.
            var book = new Grid
            {
                ColumnSpacing = 12,
                Margin = new Thickness(0, 10, 0, 0),
                ColumnDefinitions =
                {
                    new ColumnDefinition(new GridLength(80)),
                    new ColumnDefinition(GridLength.Star),
                },
            };
            book.Children.Add(BookImage(80, 100));
            Grid.SetColumn(details, 1);
            book.Children.Add(details);
            return book;
        }

        public static Image BookImage(double width, double height)
        {
            var image = new Image { WidthRequest = width, HeightRequest = height, VerticalOptions = LayoutOptions.Start };
            // Binds to ImageUrl on the current binding context, so items must carry that property.
            image.SetBinding(Image.SourceProperty, new Binding("ImageUrl"));
            return image;
        }
    }
}
