/*
 * Lays children out left to right in one row, giving each fixed-width child its own width and
 * sharing the remaining width among the rest by their proportional-width weights. Children are
 * first sorted by their order parameter. CalculatePixelsPerPercent then finds the width of one
 * proportional unit. Each child is placed at a running left edge that advances by what LayoutChild
 * returns plus Spacing. Relayout runs through LayouterByChildren, and the static helpers here are
 * also used by the stack and vertical grid widgets.
 */
using System.Collections.Generic;
using System.Linq;
using Widgets.Core;

namespace Widgets.Ext {
    public partial class HorizontalGridWidget : ContainerWidget {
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

        public HorizontalGridWidget() {
            _layouter = new LayouterByChildren(this, LayoutInternal);

            // Padding or spacing changes re-run the layout through the same reentrancy-guarded
            // layouter that handles child and size changes.
            PaddingValue.Subscribe(_layouter.Layout);
            SpacingValue.Subscribe(_layouter.Layout);
        }

        public void Layout() => _layouter.Layout();

        private void LayoutInternal() {
            var widgets = Ordered(Widgets);

            float currentLeft = Padding.Left;

            // Example: Width 300, horizontal padding 20, spacing 10, three children with one fixed
            // at 80 and two without proportional values: 300 - 20 - (2*10 + 80) = 180 over 2 units
            // gives 90 per unit.
            float pixelPerPercent = CalculatePixelsPerPercent(
                widgets, Spacing, Width, Padding.Horizontal,
                LayoutParamsUtils.TryGetWidth,
                LayoutParamsUtils.TryGetWidthProportional,
                LayoutParamsUtils.TryGetLeft,
                LayoutParamsUtils.TryGetRight);

            foreach (var i in widgets) {
                currentLeft += LayoutChild(i, currentLeft, pixelPerPercent);
                currentLeft += Spacing;
            }
        }

        internal delegate bool TryGetValue2Delegate(LayoutParams pp, out float value);

        /// <summary>
        /// An explicit width wins; otherwise width is the proportional value (1 when unset) times
        /// pixelPerPercent, e.g. 2 * 90 = 180. Left is whatever tryGetLeft writes, whether or not
        /// it found a value.
        /// </summary>
        internal static (float left, float width) CalculateSize(OverflowWidget.TryGetValueDelegate tryGetWidth, OverflowWidget.TryGetValueDelegate tryGetWidthProportional, float pixelPerPercent, OverflowWidget.TryGetValueDelegate tryGetLeft) {
            if (!tryGetWidth(out var width)) {
                if (!tryGetWidthProportional(out var proportional)) {
                    proportional = 1;
                }

                width = proportional * pixelPerPercent;
            }

            tryGetLeft(out var left);
            return (left, width);
        }

        internal static float CalculatePixelsPerPercent(IReadOnlyList<AWidget> widgets, float spacing, float parentWidth, float parentPaddingHorizontal, TryGetValue2Delegate tryGetWidth, TryGetValue2Delegate tryGetWidthProportional, TryGetValue2Delegate tryGetLeft, TryGetValue2Delegate tryGetRight) {
            float proportionalTotal = 0;
            // Spacing counts only between neighbours, so n children add n-1 gaps, and an empty or
            // single-child list adds none.
            float fixedTotal = (widgets.Count > 1) ? ((widgets.Count - 1) * spacing) : 0;
            foreach (var it in widgets) {
                var pp = it.LayoutParams;
                tryGetLeft(pp, out var left);
                tryGetRight(pp, out var right);
                fixedTotal += left + right;

                if (tryGetWidth(pp, out var width)) {
                    fixedTotal += width;
                }
                else {
                    if (!tryGetWidthProportional(pp, out var proportional)) {
                        proportional = 1;
                    }

                    proportionalTotal += proportional;
                }
            }

            var value = parentWidth - parentPaddingHorizontal - fixedTotal;
            // When margins, gaps and fixed widths leave no room, every proportional child gets a
            // zero unit rather than a negative one.
            return value > 0 ? (value / proportionalTotal) : 0;
        }

        internal static IReadOnlyList<AWidget> Ordered(IReadOnlyList<AWidget> widgets) {
            return widgets
                .Select((it, i) => (it, (LayoutParamsUtils.TryGetOrder(it.LayoutParams, out var order)) ? order : i))
                .OrderBy(it => it.Item2)
                .Select(it => it.Item1)
                .ToList();
        }
    }
}
