using Widgets.Core;

namespace Widgets.Ext {
    public partial class OverflowWidget {
        private void LayoutInternal() {
            foreach (var i in Widgets) {
                var lp = i.LayoutParams;
                var (left, width) = CalculateSize(Width - Padding.Horizontal, lp.TryGetWidth, lp.TryGetLeft, lp.TryGetRight);
                var (top, height) = CalculateSize(Height - Padding.Vertical, lp.TryGetHeight, lp.TryGetTop, lp.TryGetBottom);
                i.Position = (Padding.Left + left, Padding.Top + top);
                i.Size = (width, height);
            }
        }
    }
}
