/*
 * Declares a ContentView subclass whose constructor adds nothing.
 */
using Microsoft.Maui.Controls;


namespace Misalio.Views {
	public class BorderSecondary : ContentView {
		public BorderSecondary() {
			
		}
	}
}
