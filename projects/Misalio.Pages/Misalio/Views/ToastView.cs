/*
 * Declares a content view with three bindable string properties, BlackText, RedText and GreenText,
 * each wrapping GetValue and SetValue so they can be bound or styled.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;

namespace Misalio.Views
{
	public class ToastView : ContentView
	{
		/// <summary>
		/// None of the three supplies a default, so each reads as null until set.
		/// </summary>
		public static readonly BindableProperty BlackTextProperty = BindableProperty.Create(nameof(BlackText), typeof(string), typeof(ToastView));

		public static readonly BindableProperty RedTextProperty = BindableProperty.Create(nameof(RedText), typeof(string), typeof(ToastView));

		public static readonly BindableProperty GreenTextProperty = BindableProperty.Create(nameof(GreenText), typeof(string), typeof(ToastView));

		public string BlackText
		{
			get => (string) GetValue(BlackTextProperty);
			set => SetValue(BlackTextProperty, value);
		}

		public string RedText
		{
			get => (string) GetValue(RedTextProperty);
			set => SetValue(RedTextProperty, value);
		}

		public string GreenText
		{
			get => (string) GetValue(GreenTextProperty);
			set => SetValue(GreenTextProperty, value);
		}

		public ToastView()
		{
		}
	}
}
