/*
 * Declares a content view with five bindable properties for a labelled text input: keyboard,
 * password flag, text, label and placeholder. Each CLR property only wraps GetValue and SetValue
 * on its BindableProperty, so bindings, styles and code all see one value. The constructor sets no
 * Content.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;

namespace Misalio.Views
{
	public class TextBox : ContentView
	{
		/// <summary>
		/// No default value is supplied, so Keyboard reads as null until set.
		/// </summary>
		public static readonly BindableProperty KeyboardProperty = BindableProperty.Create(nameof(Keyboard), typeof(Keyboard), typeof(TextBox));

		/// <summary>
		/// Defaults to false, so input is not masked unless this is set.
		/// </summary>
		public static readonly BindableProperty IsPasswordProperty = BindableProperty.Create(nameof(IsPassword), typeof(bool), typeof(TextBox), false);

		/// <summary>
		/// Two-way by default, so edits in the view flow back to a bound source without the binding
		/// naming a mode.
		/// </summary>
		public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(TextBox), default(string), BindingMode.TwoWay);

		public static readonly BindableProperty LabelProperty = BindableProperty.Create(nameof(Label), typeof(string), typeof(TextBox));

		public static readonly BindableProperty PlaceholderProperty = BindableProperty.Create(nameof(Placeholder), typeof(string), typeof(TextBox));

		public Keyboard Keyboard
		{
			get => (Keyboard) GetValue(KeyboardProperty);
			set => SetValue(KeyboardProperty, value);
		}

		public bool IsPassword
		{
			get => (bool) GetValue(IsPasswordProperty);
			set => SetValue(IsPasswordProperty, value);
		}

		public string Text
		{
			get => (string) GetValue(TextProperty);
			set => SetValue(TextProperty, value);
		}

		public string Label
		{
			get => (string) GetValue(LabelProperty);
			set => SetValue(LabelProperty, value);
		}

		public string Placeholder
		{
			get => (string) GetValue(PlaceholderProperty);
			set => SetValue(PlaceholderProperty, value);
		}

		public TextBox()
		{
		}
	}
}
