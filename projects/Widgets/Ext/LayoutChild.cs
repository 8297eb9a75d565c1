using Widgets.Core;

namespace Widgets.Ext {
    /// <summary>
    /// Places one child of a grid or a stack along the main axis; across it the child is placed as in OverflowWidget.
    /// Returns the space the child takes along the main axis, margins included.
    /// </summary>
    internal static class ChildLayouter {
        internal static float LayoutHorizontally(AWidget parent, Thickness padding, AWidget child, float left, float pixelPerPercent) {
            var lp = child.LayoutParams;
            var (marginLeft, width) = HorizontalGridWidget.CalculateSize(lp.TryGetWidth, lp.TryGetWidthProportional, pixelPerPercent, lp.TryGetLeft);
            var (top, height) = OverflowWidget.CalculateSize(parent.Height - padding.Vertical, lp.TryGetHeight, lp.TryGetTop, lp.TryGetBottom);
            child.Position = (left + marginLeft, padding.Top + top);
            child.Size = (width, height);
            return marginLeft + width + lp.GetRight();
        }

        internal static float LayoutVertically(AWidget parent, Thickness padding, AWidget child, float top, float pixelPerPercent) {
            var lp = child.LayoutParams;
            var (marginTop, height) = HorizontalGridWidget.CalculateSize(lp.TryGetHeight, lp.TryGetHeightProportional, pixelPerPercent, lp.TryGetTop);
            var (left, width) = OverflowWidget.CalculateSize(parent.Width - padding.Horizontal, lp.TryGetWidth, lp.TryGetLeft, lp.TryGetRight);
            child.Position = (padding.Left + left, top + marginTop);
            child.Size = (width, height);
            return marginTop + height + lp.GetBottom();
        }
    }

    public partial class HorizontalGridWidget {
        private float LayoutChild(AWidget child, float left, float pixelPerPercent)
            => ChildLayouter.LayoutHorizontally(this, Padding, child, left, pixelPerPercent);
    }

    public partial class HorizontalStackWidget {
        private float LayoutChild(AWidget child, float left, float pixelPerPercent)
            => ChildLayouter.LayoutHorizontally(this, Padding, child, left, pixelPerPercent);
    }

    public partial class VerticalGridWidget {
        private float LayoutChild(AWidget child, float top, float pixelPerPercent)
            => ChildLayouter.LayoutVertically(this, Padding, child, top, pixelPerPercent);
    }

    public partial class VerticalStackWidget {
        private float LayoutChild(AWidget child, float top, float pixelPerPercent)
            => ChildLayouter.LayoutVertically(this, Padding, child, top, pixelPerPercent);
    }
}
