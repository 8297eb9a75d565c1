/*
 * Reconciles a container view's Android children with its widget's Widgets list. Views already
 * showing a widget are reused, views of dropped widgets go back to the factory, and each view is
 * placed at its widget's list index.
 */
using System.Collections.Generic;
using System.Linq;
using Core = Widgets.Core;

namespace Widgets.Droid
{
    partial class ContainerWidgetView
    {
        /// <summary>
        /// One child view per widget of Widgets, in their order; the views of widgets no longer there go back to the factory.
        /// </summary>
        private void SyncChildren()
        {
            var widgets = WidgetValue.Value?.Widgets ?? Core.ImmutableList<Core.AWidget>.Empty;

            // Views are keyed by the widget they show; children that are not widget views, or show
            // no widget, are left out.
            var views = new Dictionary<Core.AWidget, IWidgetView>();
            for (var i = 0; i < ChildCount; i++)
            {
                if (GetChildAt(i) is IWidgetView view && view.Widget != null)
                    views[view.Widget] = view;
            }

            foreach (var (widget, view) in views)
            {
                if (widgets.Contains(widget))
                    continue;
                RemoveView(view.AndroidView);
                view.Widget = null;
                _factory.ReturnView(view);
            }

            for (var i = 0; i < widgets.Count; i++)
            {
                var view = views.TryGetValue(widgets[i], out var kept) ? kept.AndroidView : _factory.GetView(widgets[i]).AndroidView;
                // A view already at index i is left in place; otherwise it is detached and
                // inserted at i, which shifts later children along.
                if (GetChildAt(i) != view)
                {
                    RemoveView(view);
                    AddView(view, i);
                }
            }
        }
    }
}
