/*
 * Holds the state for an image-based checkbox as bindable properties: Checked, ToggleCommand,
 * TrueIcon and FalseIcon. The class only stores these values. The constructor assigns nothing, so
 * ToggleCommand stays null unless it is bound or set.
 */
using System.Windows.Input;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace Misalio.Views {
	public class CheckboxImage : ContentView {
		/// <summary>
		/// The default is false. Because the default mode is two-way, a bound source is updated
		/// when Checked is set on the view.
		/// </summary>
		public static readonly BindableProperty CheckedProperty = BindableProperty.Create(nameof(Checked), typeof(bool), typeof(CheckboxImage), false, BindingMode.TwoWay);
		public bool Checked {
			get {
				return (bool)GetValue(CheckedProperty);
			} set {
				SetValue(CheckedProperty, value);
			}
		}

		public static readonly BindableProperty ToggleCommandProperty = BindableProperty.Create(nameof(ToggleCommand), typeof(ICommand), typeof(CheckboxImage), null, BindingMode.TwoWay);
		public ICommand ToggleCommand {
			get {
				return (ICommand)GetValue(ToggleCommandProperty);
			} set {
				SetValue(ToggleCommandProperty, value);
			}
		}

		/// <summary>
		/// Both icon values default to null.
		/// </summary>
		public static readonly BindableProperty TrueIconProperty = BindableProperty.Create(nameof(TrueIcon), typeof(string), typeof(CheckboxImage), null, BindingMode.TwoWay);
		public string TrueIcon {
			get {
				return (string)GetValue(TrueIconProperty);
			} set {
				SetValue(TrueIconProperty, value);
			}
		}
		
		public static readonly BindableProperty FalseIconProperty = BindableProperty.Create(nameof(FalseIcon), typeof(string), typeof(CheckboxImage), null, BindingMode.TwoWay);
		public string FalseIcon {
			get {
				return (string)GetValue(FalseIconProperty);
			} set {
				SetValue(FalseIconProperty, value);
			}
		}
		
		public CheckboxImage() {
			
		}
	}
}
