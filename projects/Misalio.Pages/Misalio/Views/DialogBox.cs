/*
 * Declares a ContentView subclass whose constructor adds nothing.
 */
using Microsoft.Maui.Controls;

namespace Misalio.Views {
	public class DialogBox : ContentView {
		public DialogBox() {
			
		}
	}
}
