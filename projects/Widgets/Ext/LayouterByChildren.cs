/*
 * Reruns a container's layout function when the container's children or size change, or when any
 * child's size or layout params change. WidgetsChanged drops the subscriptions on the previous
 * children and subscribes to the current ones. Layout calls the function unless a layout is
 * already running.
 */
using System;
using Utils;
using Widgets.Core;

namespace Widgets.Ext {
    internal class LayouterByChildren {
        private readonly ContainerWidget _container;
        private readonly Action _layoutFunc;
        private bool _layoutInProgress;

        private readonly CompositeDisposable _disposables = new CompositeDisposable();

        public LayouterByChildren(ContainerWidget container, Action layoutFunc) {
            _container = container;
            _layoutFunc = layoutFunc;

            container.WidgetsValue.Changed += WidgetsChanged;
            container.SizeValue.Changed += Layout;
        }

        private void WidgetsChanged() {
            // Clearing first stops removed children from still triggering layouts of this
            // container.
            _disposables.Clear();

            foreach (var it in _container.Widgets) {
                it.SizeValue.Subscribe(Layout, _disposables);
                it.LayoutParamsValue.Subscribe(Layout, _disposables);
            }

            Layout();
        }

        public void Layout() {
            // Layout functions set child and own sizes, which raise the change events subscribed
            // here; this flag turns those nested calls into no-ops instead of recursion.
            if (_layoutInProgress)
                return;

            _layoutInProgress = true;
            try {
                _layoutFunc();
            }
            finally {
                // Reset in finally so an exception does not leave layout blocked for good.
                _layoutInProgress = false;
            }
        }
    }
}
