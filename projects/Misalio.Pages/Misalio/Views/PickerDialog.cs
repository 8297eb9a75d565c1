/*
 * Provides a pick-list dialog that is opened and closed by toggling its own IsVisible. Its owner
 * supplies Items, Title, DialogHeight and an optional SelectItemCommand through bindable
 * properties. The constructor installs two commands of its own: one that only hides the dialog,
 * and one that hides it and then forwards the chosen item to SelectItemCommand. Showing the dialog
 * again is the job of other code, which sets IsVisible to true after filling in Items.
 */
using System.Collections.Generic;
using System.Windows.Input;
using Microsoft.Maui.Controls;

namespace Misalio.Views
{
    public class PickerDialog : ContentView
    {
        #region Properties

        /// <summary>
        /// The constructor replaces the null default with a command that hides this view.
        /// </summary>
        public static readonly BindableProperty HideDialogCommandProperty = BindableProperty.Create(
            nameof(HideDialogCommand), typeof(ICommand), typeof(PickerDialog), default(ICommand), BindingMode.OneWay);

        public static readonly BindableProperty SelectItemCommandProperty = BindableProperty.Create(
            nameof(SelectItemCommand), typeof(ICommand), typeof(PickerDialog), default(ICommand), BindingMode.OneWay);

        /// <summary>
        /// The constructor fills this in, and the dialog's content binds its item selection to it;
        /// SelectItemCommand is the owner's hook.
        /// </summary>
        public static readonly BindableProperty SelectItemAndHideCommandProperty = BindableProperty.Create(
            nameof(SelectItemAndHideCommand), typeof(ICommand), typeof(PickerDialog), default(ICommand), BindingMode.OneWay);

        public static readonly BindableProperty ItemsProperty = BindableProperty.Create(
            nameof(Items), typeof(IEnumerable<object>), typeof(PickerDialog), default(IEnumerable<object>), BindingMode.OneWay);

        public static readonly BindableProperty TitleProperty = BindableProperty.Create(
            nameof(Title), typeof(string), typeof(PickerDialog), default(string), BindingMode.OneWay);

        public static readonly BindableProperty DialogHeightProperty = BindableProperty.Create(
            nameof(DialogHeight), typeof(double), typeof(PickerDialog), null, BindingMode.OneWay);

        public ICommand HideDialogCommand
        {
            get => (ICommand)GetValue(HideDialogCommandProperty);
            set => SetValue(HideDialogCommandProperty, value);
        }

        public ICommand SelectItemCommand
        {
            get => (ICommand)GetValue(SelectItemCommandProperty);
            set => SetValue(SelectItemCommandProperty, value);
        }

        public ICommand SelectItemAndHideCommand
        {
            get => (ICommand)GetValue(SelectItemAndHideCommandProperty);
            set => SetValue(SelectItemAndHideCommandProperty, value);
        }

        public IEnumerable<object> Items
        {
            get => (IEnumerable<object>)GetValue(ItemsProperty);
            set => SetValue(ItemsProperty, value);
        }

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public double DialogHeight
        {
            get => (double)GetValue(DialogHeightProperty);
            set => SetValue(DialogHeightProperty, value);
        }

        #endregion

        public PickerDialog()
        {
            // Both commands are created once per instance, so they live as long as the dialog does
            // and close over no outside state.
            SelectItemAndHideCommand = new Command(OnSelectItemAndHide);
            HideDialogCommand = new Command(OnHideDialog);

            // The default height lets the dialog lay out before any owner sets one;
            // QuantityPickerView overwrites it on every open.
            DialogHeight = 400;
        }

        /// <summary>
        /// The dialog is hidden before the item is forwarded. When SelectItemCommand is null, the
        /// item is dropped and the dialog only closes.
        /// </summary>
        private void OnSelectItemAndHide(object? obj)
        {
            OnHideDialog(obj);
            SelectItemCommand?.Execute(obj);
        }

        private void OnHideDialog(object? obj)
        {
            // Only visibility changes; Items, Title and commands stay as they were for the next
            // time the dialog is shown.
            IsVisible = false;
        }
    }
}
