/*
 * Places children in a row one after another at their own sizes, then sizes itself to fit them.
 * Children are ordered as in HorizontalGridWidget, and each LayoutChild result plus Spacing
 * advances the left edge. The resulting width is set on the widget and also written into its
 * layout params, so an enclosing layout can read it.
 */
using Widgets.Core;

namespace Widgets.Ext {
    public partial class HorizontalStackWidget : ContainerWidget {
        public readonly BindableValue<float> SpacingValue = new BindableValue<float>(0);
        public readonly BindableValue<Thickness> PaddingValue = new BindableValue<Thickness>(0);

        public float Spacing {
            get => SpacingValue.Value;
            set => SpacingValue.Value = value;
        }

        public Thickness Padding {
            get => PaddingValue.Value;
            set => PaddingValue.Value = value;
        }

        private readonly LayouterByChildren _layouter;

        public HorizontalStackWidget() {
            _layouter = new LayouterByChildren(this, LayoutInternal);

            PaddingValue.Subscribe(_layouter.Layout);
            SpacingValue.Subscribe(_layouter.Layout);
        }

        public void Layout() => _layouter.Layout();

        private void LayoutInternal() {
            var widgets = HorizontalGridWidget.Ordered(Widgets);

            float currentLeft = Padding.Left;

            foreach (var i in widgets) {
                // Zero per proportional unit, so proportional children get no share of space here.
                currentLeft += LayoutChild(i, currentLeft, 0);
                currentLeft += Spacing;
            }

            // The gap after the last child is removed: padding 5/5, spacing 4 and children
            // advancing 10 and 20 give 5+10+4+20+4 = 43, then 43 - 4 + 5 = 44.
            Width = currentLeft - (widgets.Count > 0 ? Spacing : 0) + Padding.Right;
            // Missing params are created so the width has somewhere to be stored.
            if (LayoutParams == null) {
                LayoutParams = new LayoutParams();
            }

            LayoutParamsUtils.WithWidth(LayoutParams, Width);
        }
    }
}
