/*
 * Shows a cart item's quantity and lets the user change it, either by picking from a shared
 * PickerDialog or by typing into an inline numeric Entry. A tap on the grid goes straight to the
 * Entry when Text holds an integer of 10 or more. Otherwise it fills the dialog with quantities
 * from the parent view model and shows it. Choosing "10+" switches to the Entry, and every other
 * choice or finished edit is handed as raw text to the item view model's
 * SetBookQuantityFromPicker. The label and Entry take turns being visible, and _bg2 frames the
 * Entry while it is active.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Misalio.Pages2;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Services;
using Utils;
using Command = Microsoft.Maui.Controls.Command;

namespace Misalio.Views;

public class QuantityPickerView : Grid
{
    public static readonly BindableProperty TextProperty = BindableProperty.Create(
        nameof(Text), typeof(string), typeof(QuantityPickerView), default(string), BindingMode.OneWay);

    public static readonly BindableProperty ShowDialogCommandProperty = BindableProperty.Create(
        nameof(ShowDialogCommand), typeof(ICommand), typeof(QuantityPickerView), default(ICommand), BindingMode.OneWay);

    public static readonly BindableProperty PrepareDialogCommandProperty = BindableProperty.Create(
        nameof(PrepareDialogCommand), typeof(ICommand), typeof(QuantityPickerView), default(ICommand), BindingMode.OneWay);

    public static readonly BindableProperty DialogProperty = BindableProperty.Create(
        nameof(Dialog), typeof(PickerDialog), typeof(QuantityPickerView), default(PickerDialog), BindingMode.OneWay);

    private readonly Label _text;
    private readonly Entry _entry;
    private readonly CssView _bg;
    /// <summary>
    /// The highlighted frame, visible only while the Entry is being edited.
    /// </summary>
    private readonly CssView _bg2;

    /// <summary>
    /// Static, so it holds the Entry most recently activated by any instance; this class only
    /// writes it.
    /// </summary>
    public static Entry SharedEntry;

    public string Text
    {
        get => (string)GetValue(TextProperty);
        set => SetValue(TextProperty, value);
    }

    public ICommand ShowDialogCommand
    {
        get => (ICommand)GetValue(ShowDialogCommandProperty);
        set => SetValue(ShowDialogCommandProperty, value);
    }

    public ICommand PrepareDialogCommand
    {
        get => (ICommand)GetValue(PrepareDialogCommandProperty);
        set => SetValue(PrepareDialogCommandProperty, value);
    }

    public PickerDialog Dialog
    {
        get => (PickerDialog)GetValue(DialogProperty);
        set => SetValue(DialogProperty, value);
    }

    public QuantityPickerView()
    {
        // The whole grid is the tap target, which is why the background, arrow and label are made
        // input transparent.
        GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(OnShowDialog)
        });

        // The order of the children is the drawing order: backgrounds at the back, then the arrow,
        // label and Entry on top.
        _bg = new CssView();
        ImageUtils.SetCss(_bg, "background:#F2F5FA;border-radius:6px;");
        _bg.InputTransparent = true;
        Children.Add(_bg);

        _bg2 = new CssView();
        _bg2.InputTransparent = true;
        _bg2.IsVisible = false;
        ImageUtils.SetCss(_bg2, "background:#FFFFFF;border:2px solid #52BEFF;border-radius:6px;");
        Children.Add(_bg2);

        var image = new Microsoft.Maui.Controls.Image();
        ImageUtils.SetResource(image, "arrow_down.png");
        image.InputTransparent = true;
        image.Margin = 10;
        image.WidthRequest = 20;
        image.HeightRequest = 20;
        image.HorizontalOptions = LayoutOptions.End;
        image.VerticalOptions = LayoutOptions.Center;
        Children.Add(image);

        _text = new Label();
        _text.SetBinding(Label.TextProperty, new Binding(nameof(Text), source: this));
        _text.InputTransparent = true;
        _text.Margin = new Thickness(0, 0, 26, 0);
        _text.TextColor = Colors.Black;
        _text.FontSize = 16;
        _text.VerticalOptions = LayoutOptions.Center;
        _text.HorizontalTextAlignment = Microsoft.Maui.TextAlignment.Center;
        Children.Add(_text);

        _entry = new Entry();
        _entry.Completed += _entry_Completed;
        _entry.Unfocused += _entry_Unfocused;

        if (MisalioDevice.RuntimePlatform == MisalioDevice.PlatformId.iOS)
        {
            _entry.Margin = new Thickness(4, 0, 26, 0);
        }
        else
        {
            _entry.Margin = new Thickness(0, 0, 26, 0);
        }

        _entry.Keyboard = Microsoft.Maui.Keyboard.Numeric;
        _entry.TextColor = Colors.Black;
        _entry.FontSize = 16;
        _entry.VerticalOptions = LayoutOptions.Center;
        _bg2.IsVisible = false;
        _entry.IsVisible = false;
        Children.Add(_entry);
    }

    /// <summary>
    /// The return key only unfocuses the Entry, so the value is committed in one place, the
    /// Unfocused handler.
    /// </summary>
    private void _entry_Completed(object sender, EventArgs e)
    {
        _entry.Unfocus();
    }

    /// <summary>
    /// The label view is restored first in every case; the commit is skipped if the event still
    /// reports focus.
    /// </summary>
    private void _entry_Unfocused(object sender, FocusEventArgs e)
    {
        _bg2.IsVisible = false;
        _entry.IsVisible = false;
        _text.IsVisible = true;

        if (e.IsFocused)
            return;

        if (BindingContext is CartPageItemViewModel vm)
        {
            // The typed text is passed through unparsed; the view model decides how to read it,
            // including empty input.
            vm.SetBookQuantityFromPicker(_entry.Text);
        }
    }

    async void OnShowDialog()
    {
        if (BindingContext is CartPageItemViewModel vm)
        {
            // For example, Text "12" opens the Entry holding 12, while Text "3" or text without an
            // integer falls through to the dialog.
            if (Text.TryExtractInt(out var quantity) && quantity >= 10)
            {
                ActivateEntry(quantity);
                return;
            }

            // The prepare command receives the item view model, not a tap parameter.
            PrepareDialogCommand?.Execute(vm);

            var dialog = Dialog;
            if (dialog != null)
            {
                // The second element of the result from GetPriceAsync, called with 10 under the
                // parent's loading wrapper, sets the largest quantity offered.
                var maximumQuantity = await vm.ParentVm.RunWithLoading<(double, int)>(async () => await vm.ParentVm.GetPriceAsync(vm, 10));
                var quantityList = BuildQuantityList(maximumQuantity.Item2);
                dialog.Items = quantityList;
                // There is a fixed 119 plus 47 per quantity; with a maximum of 10 the height is
                // 119 + 470 = 589.
                dialog.DialogHeight = 119 + 47 * maximumQuantity.Item2;
                // The command is replaced on every open, so a shared dialog reports its selection
                // to the view that opened it most recently.
                dialog.SelectItemCommand = new Command(OnDialogSelectItem);
                dialog.IsVisible = true;
            }
        }
    }

    /// <summary>
    /// With max 3 this gives "0 (Delete)", "1", "2", "3"; with max 12 it gives ... "9", "10+",
    /// "11", "12". When max is 0 or less, only the delete entry is left.
    /// </summary>
    List<string> BuildQuantityList(int max)
    {
        List<string> quantityList = new List<string>
        {
            "0 (Delete)"
        };

        for (int i = 1; i <= max; i++)
        {
            if (i == 10)
                quantityList.Add("10+");
            else
                quantityList.Add(i.ToString());
        }

        return quantityList;
    }

    void OnDialogSelectItem(object? obj)
    {
        if (BindingContext is CartPageItemViewModel vm)
        {
            // Interpolation turns a null item into an empty string and anything else into its
            // ToString result.
            var text = $"{obj}";

            if (text == "10+")
            {
                ActivateEntry(10);
                return;
            }

            // "0 (Delete)" and the plain numbers are passed verbatim for the view model to
            // interpret.
            vm.SetBookQuantityFromPicker(text);
        }
    }

    /// <summary>
    /// Called without being awaited. The label is hidden and the empty Entry and frame are shown at
    /// once, while the text, the shared reference and the focus are applied only after a 50 ms
    /// delay.
    /// </summary>
    async void ActivateEntry(int count)
    {
        _text.IsVisible = false;
        _entry.Text = "";
        _bg2.IsVisible = true;
        _entry.IsVisible = true;
        await Task.Delay(50);
        _entry.Text = $"{count}";
        SharedEntry = _entry;
        _entry.Focus();
        // This puts the caret after the last digit; for a count of 10, the text "10" gives
        // position 2.
        _entry.CursorPosition = _entry.Text.Length;
    }
}
