/*
 * Shows a scrollable list with one widget per item, each ItemHeight tall, stacked in a container
 * as tall as all items together. Setting ItemsSource rebuilds every widget at once through
 * DataTemplate. Size changes re-place the widgets with the scroll bar width taken off.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Utils;
using Widgets.Core;

namespace Widgets.Ext {
    public class ListWidget : ScrollWidget {
        private readonly List<object> _itemsSource;

        private CancellationTokenSource? _cts;
        private readonly ContainerWidget _containerWidget;

        /// <summary>
        /// Read only when items are set or the size changes, so changing it alone does not move
        /// existing widgets.
        /// </summary>
        public float ItemHeight;

        public Func<object, CancellationToken, AWidget?>? DataTemplate;

        public IEnumerable<object> ItemsSource {
            // Returns a copy, so changing the returned list does not change the items.
            get => _itemsSource.ToList();
            set => this.SetItemsSource(value);
        }

        public ListWidget() {
            _itemsSource = new List<object>();
            ItemHeight = 20;
            Content = _containerWidget = new ContainerWidget();

            // Keeps child widths following the list's width.
            SizeValue.Changed += OnPositionChanged;
        }

        private void SetItemsSource(IEnumerable<object> value) {
            _itemsSource.Clear();
            _itemsSource.AddRange(value);

            // E.g. 50 items at height 20 give a 1000-high container for the scroll range.
            _containerWidget.Height = _itemsSource.Count * ItemHeight;
            // This token is handed to DataTemplate for each item created in this call.
            var ct = Tasks.NewCts(ref _cts).Token;

            _containerWidget.Widgets = null;
            
            var widgets = new List<AWidget>();
            for (int i = 0; i < _itemsSource.Count; i++) {
                // A null template or a null result falls back to a text widget naming the item.
                var w = (DataTemplate?.Invoke(_itemsSource[i], ct)) ?? new TextWidget() {
                    Text = $"Not found {_itemsSource[i]}"
                };
                w.Position = (0, i * ItemHeight);
                w.Size = (Width, ItemHeight);
                widgets.Add(w);
            }

            _containerWidget.Widgets = widgets.ToImmutableList();

            Content = null;
            Content = _containerWidget;
            
            OnPositionChanged();
        }

        private void OnPositionChanged() {
            // Children are read by item index, so this expects one child per item in the order
            // SetItemsSource built them.
            for (int i = 0; i < _itemsSource.Count; i++) {
                var child = _containerWidget.Widgets[i];
                child.Position = (0, i * ItemHeight);
                child.Size = (Width - ScrollBarSize, ItemHeight);
            }
        }
    }
}
