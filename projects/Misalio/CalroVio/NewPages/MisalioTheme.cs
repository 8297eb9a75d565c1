/*
 * Registers three named button styles that all derive from a base style that switches off
 * interaction animation.
 */
using Widgets.Core;
using Widgets.Ext;

namespace CalroVio.NewPages
{
	internal class MisalioTheme : Theme
	{
		// имена стилей
		public const string PrimaryStyle = "Primary";
		public const string PrimaryDisabledStyle = "PrimaryDisabled";
		public const string SecondaryStyle = "Secondary";
		
		public MisalioTheme()
		{
			// One color shared by the primary fill and by the secondary outline and text.
			RgbaColor mainBlueColor = RgbaColor.FromRgb(0x52B3FF);
			
			// цепочка стилей
			var baseStyle = new Style<ButtonWidget>()
				.Add(w => w.AnimateInteractionsValue, false);
			
			// Primary and disabled differ only in border fill color, while secondary draws a
			// 2-unit outline with matching text instead of a fill.
			var primaryStyle = new Style<ButtonWidget>(PrimaryStyle, baseStyle)
				.Add(w => w.BorderFillColorValue, mainBlueColor)
				.Add(w => w.TextColorValue, RgbaColor.FromRgb(0xFFFFFF));
			
			var primaryDisabledStyle = new Style<ButtonWidget>(PrimaryDisabledStyle, baseStyle)
				.Add(w => w.BorderFillColorValue, RgbaColor.FromRgb(0xDDDDDD))
				.Add(w => w.TextColorValue, RgbaColor.FromRgb(0xFFFFFF));
			
			var secondaryStyle = new Style<ButtonWidget>(SecondaryStyle, baseStyle)
				.Add(w => w.BorderStrokeColorValue, mainBlueColor)
				.Add(w => w.BorderStrokeThicknessValue, 2.0)
				.Add(w => w.TextColorValue, mainBlueColor);
			
			Add(primaryStyle);
			Add(primaryDisabledStyle);
			Add(secondaryStyle);
		}
	}
}
