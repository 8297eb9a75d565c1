/*
 * Provides a ContentView with one bindable Text property, which is two-way by default and null
 * until set.
 */
using Microsoft.Maui.Controls;

namespace Misalio.Views {
	public class LoadingWithText : ContentView {
		/// <summary>
		/// The literal "Text" must match the property name for bindings to resolve.
		/// </summary>
		public static readonly BindableProperty TextProperty	= BindableProperty.Create("Text", typeof(string), typeof(LoadingWithText), null, BindingMode.TwoWay);
		public string Text {
			get {
				return (string)GetValue(TextProperty);
			}set {
				SetValue(TextProperty, value);
			}
		}
		
		public LoadingWithText() {
			
		}
	}
}
