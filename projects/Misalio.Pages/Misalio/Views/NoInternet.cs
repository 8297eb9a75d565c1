/*
 * Provides a ContentView with one bindable Command property, which is two-way by default. The
 * constructor never assigns it, so it stays null until bound.
 */
using System.Windows.Input;
using Microsoft.Maui.Controls;

namespace Misalio.Views {
	public class NoInternet : ContentView {
		public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(NoInternet), null, BindingMode.TwoWay);
		public ICommand Command {
			get {
				return (ICommand)GetValue(CommandProperty);
			}set {
				SetValue(CommandProperty, value);
			}
		}
		
		public NoInternet() {
			
		}
	}
}
