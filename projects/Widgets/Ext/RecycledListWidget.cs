/*
 * A scrolling vertical list that places every widget in RecycledWidgets in a column but hands only
 * those overlapping the visible scroll range to its content container. SyncVisibleWidgets
 * positions all widgets and picks the visible ones. The container's height is the full stacked
 * height, so the scroll range covers every widget whether it is shown or not.
 */
using System.Collections.Generic;
using System.Linq;
using Widgets.Core;

namespace Widgets.Ext {
    public class RecycledListWidget : ScrollWidget {
        private readonly ContainerWidget _containerWidget;

        private ImmutableList<AWidget> _recycledWidgets;
        public ImmutableList<AWidget> RecycledWidgets { set => SetRecycledWidgets(value); }

        public BindableValue<float> SpacingValue;
        public float Spacing { get => SpacingValue.Value; set => SpacingValue.Value = value; }

        public BindableValue<Thickness> PaddingValue;
        public Thickness Padding { get => PaddingValue.Value; set => PaddingValue.Value = value; }

        public RecycledListWidget() {
            _recycledWidgets = ImmutableList<AWidget>.Empty;
            SpacingValue = new BindableValue<float>(0);
            PaddingValue = new BindableValue<Thickness>(0);

            Content = _containerWidget = new ContainerWidget();

            // Only these four events and setting a new list trigger a resync.
            SizeValue.Changed += SyncVisibleWidgets;
            ScrollYValue.Changed += SyncVisibleWidgets;
            SpacingValue.Changed += SyncVisibleWidgets;
            PaddingValue.Changed += SyncVisibleWidgets;
        }

        private void SetRecycledWidgets(ImmutableList<AWidget> value) {
            // Null is treated as an empty list.
            _recycledWidgets = value ?? ImmutableList<AWidget>.Empty;

            // Total height is the heights plus the gaps between them: heights 30, 40 and 50 with
            // spacing 10 give 150 - 10 = 140, plus vertical padding.
            float virtualHeight = _recycledWidgets.Count == 0 ? 0 : _recycledWidgets.Sum(it => it.Height + Spacing) - Spacing;
            _containerWidget.Height = virtualHeight + Padding.Vertical;

            SyncVisibleWidgets();
        }

        private void SyncVisibleWidgets() {
            float scrollYLeft = ScrollYValue.Value;
            float scrollYRight = scrollYLeft + Height;

            var visibleWidgets = new List<AWidget>();
            var padding = Padding;
            float y = padding.Top;
            foreach (var c in _recycledWidgets) {
                c.X = padding.Left;
                c.Y = y;
                // Each widget is stretched to the list's width minus horizontal padding and keeps
                // its own height.
                c.Width = Width - padding.Horizontal;
                y += c.Height + Spacing;

                // The overlap test is inclusive: with scroll 0, height 100 and tops 0, 40, 90
                // (bottoms 30, 80, 140), all three count as visible because 90 <= 100.
                if (scrollYLeft <= (c.Y + c.Height) && c.Y <= scrollYRight)
                    visibleWidgets.Add(c);
            }

            _containerWidget.Widgets = visibleWidgets.ToImmutableList();

            float virtualHeight = _recycledWidgets.Count == 0 ? 0 : _recycledWidgets.Sum(it => it.Height + Spacing) - Spacing;
            _containerWidget.Height = virtualHeight + Padding.Vertical;
        }
    }
}
