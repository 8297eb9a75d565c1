/*
 * Draws a filled bar from the left edge whose width is Progress percent of the widget's width;
 * WebPageWidget uses it as its page-load indicator.
 */
using System.Collections.Generic;
using Widgets.Core;

namespace CalroVio.NewPages;

public class ProgressWidget : CanvasWidget
{
    private int _progress;
    public int Progress
    {
        get => _progress;
        set
        {
            if (_progress != value)
            {
                _progress = value;
                InvalidateVisual();
            }
        }
    }

    public override IEnumerable<AVisualUnit> OnVisual(double width, double height)
    {
        var color = 0x52BEFF.ToRgbaColor();
        // width is a double, so the division keeps fractions: 250 wide at 37 gives 92.5; Progress
        // is not clamped here.
        var progressWidth = width * Progress / 100;
        yield return new ShapeUnit(
            (0, 0),
            color,
            new Line(progressWidth, 0),
            new Line(progressWidth, height),
            new Line(0, height)
        );
    }
}
