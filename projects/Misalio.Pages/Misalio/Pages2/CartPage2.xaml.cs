/*
 * Builds the cart screen in code, bound by property name to a view model. The page shows an
 * empty-cart message or a scroll with one row per cart book, totals and a checkout button, plus a
 * warning banner, two picker dialogs and loading and no-internet overlays. Each book row comes
 * from the Book template, which binds to its item's properties and opens the page's shared
 * dialogs.
 */
using Controls;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Misalio.Views;
using Services;
using Utils;
using static Misalio.Pages2.PageParts;

namespace Misalio.Pages2
{
    public class CartPage2 : InsetsPage
    {
        public CartPage2(IPlatformInfo platformInfo) : base(platformInfo)
        {
            InitializeComponent();
        }

        /// <summary>
        /// The dialogs are built first so every book row can share the same two; only the condition
        /// dialog gets its items and command here. Dialogs span three rows and, like the overlays,
        /// are added last so they draw above the page.
        /// </summary>
        private void InitializeComponent()
        {
            var conditionDialog = new PickerDialog { Title = "Condition", IsVisible = false };
            conditionDialog.SetBinding(PickerDialog.ItemsProperty, new Binding("ConditionList"));
            conditionDialog.SetBinding(PickerDialog.SelectItemCommandProperty, CommandBinding("ChangeConditionAction"));
            var quantityDialog = new PickerDialog { Title = "Quantity", IsVisible = false };

            var body = new Grid();

            var empty = new StackLayout { Spacing = 20, VerticalOptions = LayoutOptions.Center };
            empty.SetBinding(VisualElement.IsVisibleProperty, new Binding("CartIsEmpty"));
            empty.Children.Add(new Label { Text = "Your cart is empty", TextColor = TextColor, FontSize = 20, HorizontalOptions = LayoutOptions.Center });
            empty.Children.Add(PrimaryButton("Scan books", "OpenCameraAction", new Thickness(15, 0)));
            body.Children.Add(empty);

            var books = new ItemsControl { ItemTemplate = new DataTemplate(() => Book(conditionDialog, quantityDialog)) };
            books.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("Books"));
            var summary = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 4, Margin = new Thickness(0, 20, 0, 0) };
            summary.Children.Add(BoundLabel("TotalCountStr", null, 18));
            summary.Children.Add(BoundLabel("TotalPrice", "${0:0.00}", 18));
            var redCount = BoundLabel("RedCountStr", null, 18);
            redCount.TextColor = WarningColor;
            summary.Children.Add(redCount);
            var scroll = new ScrollView { Content = Body(books, summary, PrimaryButton("Checkout", "OpenCheckoutAction", new Thickness(0, 20, 0, 0))) };
            scroll.SetBinding(VisualElement.IsVisibleProperty, new Binding("CartIsNotEmpty"));
            scroll.SetBinding(View.MarginProperty, new Binding("RedAlertScrollViewMargin"));
            body.Children.Add(scroll);

            // красная плашка: больше 100 книг
            var redAlert = BoundLabel("RedAlertStr", null, 13);
            redAlert.TextColor = Colors.White;
            redAlert.BackgroundColor = WarningColor;
            redAlert.HeightRequest = 46;
            redAlert.VerticalOptions = LayoutOptions.Start;
            redAlert.HorizontalTextAlignment = TextAlignment.Center;
            redAlert.SetBinding(VisualElement.IsVisibleProperty, new Binding("RedAlertStr", converter: new NullToFalseExtension()));
            body.Children.Add(redAlert);

            var layout = PageGrid(this, "Cart", "Close", 0, body);
            var profile = ResourceImage("tab_person_gray.png", 30);
            profile.Margin = new Thickness(7);
            profile.HorizontalOptions = LayoutOptions.End;
            layout.Children.Add(Tappable(profile, "OpenHelpAction"));

            foreach (var dialog in new[] { conditionDialog, quantityDialog })
            {
                Grid.SetRowSpan(dialog, 3);
                layout.Children.Add(dialog);
            }
            Overlay(layout, new Loading(), "Loading");
            Overlay(layout, new LoadingWithText(), "LoadingWithText").SetBinding(LoadingWithText.TextProperty, new Binding("TextForLoading"));
            Overlay(layout, new NoInternet(), "NoInternet").SetBinding(NoInternet.CommandProperty, CommandBinding("NoInternetClose"));
        }

        // Одна книга корзины (CartPageItemViewModel).
        private static View Book(PickerDialog conditionDialog, PickerDialog quantityDialog)
        {
            // Every row's quantity picker opens the one shared quantity dialog.
            var quantity = new QuantityPickerView { Dialog = quantityDialog, HeightRequest = 40 };
            quantity.SetBinding(QuantityPickerView.TextProperty, new Binding("Quantity"));

            var condition = new PickerMiniButton { Dialog = conditionDialog };
            condition.SetBinding(PickerMiniButton.TextProperty, new Binding("ConditionText"));
            // Bound from the row's item, so this book's PrepareForDialog command is what the
            // button runs with the shared dialog.
            condition.SetBinding(PickerMiniButton.PrepareDialogCommandProperty, CommandBinding("PrepareForDialog"));
            var conditionRow = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 10 };
            conditionRow.Children.Add(condition);
            conditionRow.Children.Add(Link("Condition guide", "OpenConditionInfo"));

            var editions = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 10 };
            // Each tuple holds the label, the item's flag that checks the box, and the parameter
            // sent to SetBookEditionAction.
            foreach (var (text, flag, edition) in new[]
            {
                ("U.S.", "IsUsEdition", "UsEdition"),
                ("International", "IsInternationalEdition", "InternationalEdition"),
                ("Instructor", "IsInstructorEdition", "InstructorsEdition"),
            })
            {
                var checkbox = new CheckboxImage { WidthRequest = 15, HeightRequest = 15, TrueIcon = "checkbox_yes.png", FalseIcon = "checkbox_no.png" };
                checkbox.SetBinding(CheckboxImage.CheckedProperty, new Binding(flag));
                var option = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 4 };
                option.Children.Add(checkbox);
                option.Children.Add(new Label { Text = text, TextColor = TextColor, FontSize = 14 });
                // A tap anywhere on the box or its label sends that edition's name to the item's
                // command.
                editions.Children.Add(Tappable(option, "SetBookEditionAction", edition));
            }

            var delete = Link("Delete", "Delete");
            delete.TextColor = WarningColor;
            delete.HorizontalOptions = LayoutOptions.Start;

            // Title, both ISBNs, the line total as dollars with two decimals, then the controls,
            // stacked top to bottom.
            var details = Body(
                BoundLabel("Title", null, 16),
                BoundLabel("ISBN13", "ISBN-13: {0}"),
                BoundLabel("ISBN10", "ISBN-10: {0}"),
                BoundLabel("CostTotal", "${0:0.00}", 16),
                quantity,
                conditionRow,
                editions,
                delete);
            // Padding is cleared so the details sit flush inside BookRow.
            details.Padding = new Thickness(0);
            return BookRow(details);
        }
    }
}
