/*
 * Exposes drawing through an event: each OnDraw call passes its Graphics to every Draw subscriber.
 * Measuring always requests 10 by 10.
 */
using System;
using NORNERIO;

using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;


namespace Misalio.Views {
    public class CssView : CustomView {
		public event Action<object, NORNERIO.Graphics> Draw;

		public override void OnDraw(NORNERIO.Graphics g) {
			this.Draw?.Invoke(this, g);
		}
		/// <summary>
		/// The requested size is the same whatever the width and height constraints are.
		/// </summary>
		protected override Microsoft.Maui.SizeRequest OnMeasure(double widthConstraint, double heightConstraint) {
			return new Microsoft.Maui.SizeRequest(new Size(10.0, 10.0));
		}
    }
}
