/*
 * Lays out children inside the padded area, each sized and placed along an axis by CalculateSize
 * from its own width and margins. Padding changes and child changes rerun the layout through
 * LayouterByChildren.
 */
using Widgets.Core;

namespace Widgets.Ext {
    public partial class OverflowWidget : ContainerWidget {
        public readonly BindableValue<Thickness> PaddingValue = new BindableValue<Thickness>(0);

        public Thickness Padding {
            get => PaddingValue.Value;
            set => PaddingValue.Value = value;
        }

        private readonly LayouterByChildren _layouter;

        public OverflowWidget() {
            _layouter = new LayouterByChildren(this, LayoutInternal);
            PaddingValue.Subscribe(_layouter.Layout);
        }

        public void Layout() => _layouter.Layout();

        /// <summary>
        /// A reader bound to one value, so the same sizing rule works for any key and axis.
        /// </summary>
        internal delegate bool TryGetValueDelegate(out float value);

        internal static (float left, float width) CalculateSize(float parentAvailableWidth, TryGetValueDelegate tryGetWidth, TryGetValueDelegate tryGetLeft, TryGetValueDelegate tryGetRight) {
            float left;
            float width;
            // With a fixed width the child is pinned to the left margin, else to the right margin,
            // else centred: available 100, width 40 and right 10 give left 50; with no margins
            // left is 30.
            if (tryGetWidth(out width)) {
                if (tryGetLeft(out var l)) {
                    left = l;
                }
                else {
                    if (tryGetRight(out var r)) {
                        left = (parentAvailableWidth - r - width);
                    }
                    else {
                        left = (parentAvailableWidth - width) / 2;
                    }
                }
            }
            else {
                // With no width the child stretches between both margins: left 10 and right 20
                // over 100 give width 70; an unset margin contributes whatever its reader writes.
                tryGetLeft(out left);
                tryGetRight(out var right);
                width = parentAvailableWidth - left - right;
            }

            return (left, width);
        }
    }
}
