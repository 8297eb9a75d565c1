/*
 * Provides a small button view that opens a PickerDialog it does not own and only references
 * through the Dialog property. Its ShowDialogCommand first runs an optional PrepareDialogCommand
 * with the same parameter, so the owner can fill the dialog, and then makes the dialog visible.
 */
using System.Windows.Input;
using Microsoft.Maui.Controls;

namespace Misalio.Views
{
    public class PickerMiniButton : ContentView
    {
        #region Properties

        public static readonly BindableProperty TextProperty = BindableProperty.Create(
            nameof(Text), typeof(string), typeof(PickerMiniButton), default(string), BindingMode.OneWay);

        public static readonly BindableProperty ShowDialogCommandProperty = BindableProperty.Create(
            nameof(ShowDialogCommand), typeof(ICommand), typeof(PickerMiniButton), default(ICommand), BindingMode.OneWay);

        public static readonly BindableProperty PrepareDialogCommandProperty = BindableProperty.Create(
            nameof(PrepareDialogCommand), typeof(ICommand), typeof(PickerMiniButton), default(ICommand), BindingMode.OneWay);

        /// <summary>
        /// This holds a reference to a dialog placed elsewhere in the page; the button never
        /// creates or hides it.
        /// </summary>
        public static readonly BindableProperty DialogProperty = BindableProperty.Create(
            nameof(Dialog), typeof(PickerDialog), typeof(PickerMiniButton), default(PickerDialog), BindingMode.OneWay);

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

        #endregion

        public PickerMiniButton()
        {
            // The command is created here so the button's content can bind a tap to it.
            ShowDialogCommand = new Command(OnShowDialog);
        }

        private void OnShowDialog(object? obj)
        {
            // Preparation runs before the dialog is shown, so Items and Title are already updated
            // when it becomes visible; a null command is skipped.
            PrepareDialogCommand?.Execute(obj);

            // The property is read once; when no dialog is bound, only the prepare step has any
            // effect.
            var dialog = Dialog;
            if (dialog != null)
            {
                dialog.IsVisible = true;
            }
        }
    }
}
