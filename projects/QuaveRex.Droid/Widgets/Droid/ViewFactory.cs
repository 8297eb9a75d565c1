/*
 * Hands out Android views for widgets and pools them for reuse. A widget type is mapped to a view
 * type, walking base types when needed. A pooled view of that type is reused if available,
 * otherwise one is built from the constructor table. Callers give views back with ReturnView so
 * that later GetView calls can reuse them. Root views have their own separate stack. The factory
 * also carries the Context and screen density that views use for construction and sizing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Widgets.Core;

namespace Widgets.Droid {
  public class ViewFactory {
    private readonly Stack<RootWidgetView> _rootWidgetViews = new Stack<RootWidgetView>();
    private readonly Dictionary<Type, Stack<IWidgetView>> _widgetViews = new();
    /// <summary>
    /// Maps widget types to view types. The AWidget entry is the fallback reached when the
    /// base-type walk finds nothing more specific.
    /// </summary>
    private readonly Dictionary<Type, Type> _mapTypes = new() {
      {typeof(CanvasWidget), typeof(CanvasWidgetView)},
      {typeof(ContainerWidget), typeof(ContainerWidgetView)},
      {typeof(ScrollWidget), typeof(ScrollWidgetView)},
      {typeof(TextWidget), typeof(TextWidgetView)},
      {typeof(TextInputWidget), typeof(TextInputWidgetView)},
      {typeof(TextMultilineInputWidget), typeof(TextMultilineInputWidgetView)},
      {typeof(WebBrowserWidget), typeof(WebBrowserWidgetView)},
      {typeof(AWidget), typeof(MagentaWidgetView)}
    };

    private readonly Dictionary<Type, Func<ViewFactory, IWidgetView>> _viewCtors = new() {
      {typeof(CanvasWidgetView), vf => new CanvasWidgetView(vf)},
      {typeof(ContainerWidgetView), vf => new ContainerWidgetView(vf)},
      {typeof(ScrollWidgetView), vf => new ScrollWidgetView(vf)},
      {typeof(TextWidgetView), vf => new TextWidgetView(vf)},
      {typeof(TextInputWidgetView), vf => new TextInputWidgetView(vf)},
      {typeof(TextMultilineInputWidgetView), vf => new TextMultilineInputWidgetView(vf)},
      {typeof(WebBrowserWidgetView), vf => new WebBrowserWidgetView(vf)},
      {typeof(MagentaWidgetView), vf => new MagentaWidgetView(vf)}
    };

    public readonly Context Context;
    /// <summary>
    /// Multiplier from logical widget units to pixels, read once from the display metrics.
    /// </summary>
    public readonly float Density;
    public Context LastActivity;

    public ViewFactory(Context context) {
      Context = context;
      Density = context.Resources.DisplayMetrics.Density;
    }

    // Get/Return RootWidgetView
    public RootWidgetView GetView(RootWidget widget) {
      var view = _rootWidgetViews.Count > 0 ? _rootWidgetViews.Pop() : new RootWidgetView(this);
      view.Widget = widget;
      return view;
    }

    public void ReturnView(RootWidgetView view) {
      _rootWidgetViews.Push(view);
    }

    // Get/Return IWidgetView
    private Type MapViewType(Type widgetType) {
      if(_mapTypes.TryGetValue(widgetType, out var viewType)) {
        return viewType;
      }
      // Unmapped types resolve through their base type, and the result is cached. For example, a
      // subclass of TextWidget with no entry gets TextWidgetView.
      var parentType = widgetType.BaseType!;
      viewType = MapViewType(parentType);
      _mapTypes[widgetType] = viewType;
      return viewType;
    }

    public IWidgetView GetView(AWidget widget) {
      var viewType = MapViewType(widget.GetType());
      if(!_widgetViews.TryGetValue(viewType, out var stack)) {
        _widgetViews[viewType] = stack = new Stack<IWidgetView>();
      }
      // Pools are keyed by view type, so any widget mapped to the same view type can reuse the
      // same views.
      var view = stack.Count > 0 ? FindWidgetView(stack, widget) : NewWidgetView(viewType);
      view.Widget = widget;
      return view;
    }

    private IWidgetView FindWidgetView(Stack<IWidgetView> stack, AWidget widget) {
      // The widget size in pixels, truncated toward zero.
      int width = (int)(widget.Width * Density);
      int height = (int)(widget.Height * Density);
      // Picks the pooled view whose current size differs least in summed width and height. For
      // example, against a target of 200x50, a 180x50 view scores 20 and a 220x60 view scores 30,
      // so the first wins.
      var view = stack.OrderBy(it => Math.Abs(it.AndroidView.Width - width) + Math.Abs(it.AndroidView.Height - height)).First();
      var aux = new Stack<IWidgetView>();
      // Pops down to the chosen view and then pushes the skipped views back. This removes only
      // that view and keeps the others in their original order.
      while(true) {
        var it = stack.Pop();
        if(it == view) {
          break;
        }
        aux.Push(it);
      }
      foreach(var it in aux) {
        stack.Push(it);
      }
      return view;
    }

    private IWidgetView NewWidgetView(Type viewType) {
      return _viewCtors[viewType].Invoke(this);
    }

    public void ReturnView(IWidgetView view) {
      // Pooled under the view's runtime type, which matches the key GetView uses for views built
      // from the constructor table.
      _widgetViews[view.GetType()].Push(view);
    }

    public void RegisterView<TWidget, TWidgetView>(Func<ViewFactory, IWidgetView> ctorFunc) where TWidget: AWidget where TWidgetView: IWidgetView {
      // This adds or overrides both the widget-to-view mapping and the view constructor. Mappings
      // already cached for subclasses stay as they are.
      _mapTypes[typeof(TWidget)] = typeof(TWidgetView);
      _viewCtors[typeof(TWidgetView)] = ctorFunc;
    }
  }
}
