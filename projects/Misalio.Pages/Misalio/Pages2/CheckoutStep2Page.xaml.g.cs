using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Misalio.Views;
using static Misalio.Pages2.PageParts;

namespace Misalio.Pages2;

// CheckoutStep2Page.xaml
public partial class CheckoutStep2Page
{
    private void InitializeComponent()
    {
        var scope = NameScope.GetNameScope(this) ?? new NameScope();
        NameScope.SetNameScope(this, scope);
        var pickerDialog = new PickerDialog();
        scope.RegisterName("pickerDialog", pickerDialog);

        var state = new PickerButton { Label = "STATE" };
        state.SetBinding(PickerButton.TextProperty, new Binding("StateEntry"));
        state.SetBinding(PickerButton.TextColorProperty, new Binding("StateEntryColor"));
        state.SetBinding(PickerButton.DialogProperty, new Binding(".", source: pickerDialog));

        var content = Body(
            Heading("Step 2. Address"),
            Field("STREET NUM, P.O. BOX, C/O", "Address1Entry", "Street num, P.O. box, c/o"),
            Field("APT, UNIT, STE, FLOOR, ETC", "Address2Entry", "Apt, unit, ste, floor, etc"),
            Field("CITY", "CityEntry", "Enter your city"),
            state,
            Field("ZIP", "ZipEntry", "e.g. 10001", Keyboard.Numeric),
            PrimaryButton("Next", "NextCommand", new Thickness(0, 30, 0, 132)));
        content.Padding = new Thickness(15, 0, 15, 260);
        var layout = PageGrid(this, "Checkout", "Close", 2, new ScrollView { Content = content });

        Grid.SetRowSpan(pickerDialog, 3);
        pickerDialog.SetBinding(PickerDialog.ItemsProperty, new Binding("StateList"));
        pickerDialog.SetBinding(PickerDialog.SelectItemCommandProperty, CommandBinding("StateSelectedAction"));
        pickerDialog.IsVisible = false;
        layout.Children.Add(pickerDialog);

        Overlay(layout, new Loading(), "Loading");
    }
}
