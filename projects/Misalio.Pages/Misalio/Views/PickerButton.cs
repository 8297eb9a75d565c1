/*
 * Provides a ContentView that shows Text and a Label and opens a linked PickerDialog. Each change
 * to Text recolors TextColor: text that starts with a space turns gray, and any other text turns
 * black. The constructor sets ShowDialogCommand to a command that makes Dialog visible. If Dialog
 * is null, the command does nothing. Dialog must be assigned before the command runs.
 */
using System;
using System.Windows.Input;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace Misalio.Views {
	public class PickerButton : ContentView {
		/// <summary>
		/// OnTextChanged runs only when the value actually changes. Setting the same text twice
		/// does not recolor it.
		/// </summary>
		public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(PickerButton), null, BindingMode.TwoWay, null, OnTextChanged);
		private static void OnTextChanged(BindableObject bindable, object oldValue, object newValue) {
			if(bindable is PickerButton v) {
				// Null is treated as an empty string, so it yields black.
				var text = v.Text ?? "";
				// Example: " Choose" gives gray and "Choose" gives black. A TextColor set directly
				// is overwritten by the next change to Text.
				if(text.StartsWith(" ")) {
					v.TextColor = Colors.Gray;
				}else {
					v.TextColor = Colors.Black;
				}
			}
		}
		public string Text {
			get {
				return (string)GetValue(TextProperty);
			}set {
				SetValue(TextProperty, value);
			}
		}
		
		/// <summary>
		/// No default value is given here, so the constructor sets the starting color to black.
		/// </summary>
		public static readonly BindableProperty TextColorProperty	= BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(PickerButton), defaultBindingMode: BindingMode.TwoWay);
		public Color TextColor {
			get {
				return (Color)GetValue(TextColorProperty);
			}set {
				SetValue(TextColorProperty, value);
			}
		}
		
		public static readonly BindableProperty LabelProperty = BindableProperty.Create(nameof(Label), typeof(string), typeof(PickerButton), null, BindingMode.TwoWay);
		public string Label {
			get {
				return (string)GetValue(LabelProperty);
			}set {
				SetValue(LabelProperty, value);
			}
		}
		
		public static readonly BindableProperty ShowDialogCommandProperty	= BindableProperty.Create(nameof(ShowDialogCommand), typeof(ICommand), typeof(PickerButton), null, BindingMode.TwoWay);
		public ICommand ShowDialogCommand {
			get {
				return (ICommand)GetValue(ShowDialogCommandProperty);
			}set {
				SetValue(ShowDialogCommandProperty, value);
			}
		}

		public static readonly BindableProperty DialogProperty	= BindableProperty.Create(nameof(Dialog), typeof(PickerDialog), typeof(PickerButton), null, BindingMode.TwoWay);
		public PickerDialog Dialog {
			get {
				return (PickerDialog)GetValue(DialogProperty);
			}set {
				SetValue(DialogProperty, value);
			}
		}
		

		public PickerButton() {
			ShowDialogCommand = new Command(OnShowDialog);
			TextColor = Colors.Black;
		}

		/// <summary>
		/// The command parameter is ignored. The method only sets IsVisible to true and never hides
		/// the dialog again.
		/// </summary>
		private void OnShowDialog(object obj) {
			var dialog = Dialog;
			if(dialog != null) {
				dialog.IsVisible = true;
			}
		}
	}
}
