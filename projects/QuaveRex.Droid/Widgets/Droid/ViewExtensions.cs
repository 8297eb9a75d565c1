/*
 * Helpers shared by the Android widget views. They place a view from its widget's logical position
 * and size scaled by screen density, and convert colors. They also dump a view tree as indented
 * text, return a FrameLayout's children to the factory's pool, and subscribe any view to the
 * position, size and visibility every widget carries.
 */
using System;
using System.Collections.Generic;
using Android.Widget;
using Widgets.Core;

namespace Widgets.Droid {
  public static class ViewExtensions {
    /// <summary>
    /// This overload does nothing while no widget is bound to the view.
    /// </summary>
    internal static void ApplyPosition<T, T2>(this T self, BindableValue<T2> widgetValue, ViewFactory factory) where T: global::Android.Views.View, IWidgetView where T2: AWidget {
      var w = widgetValue.Value;
      if(w == null) {
        return;
      }
      self.ApplyPosition(w, factory);
    }

    internal static void ApplyPosition<T>(this T self, AWidget widget, ViewFactory factory) where T: global::Android.Views.View, IWidgetView {
      // The cast requires FrameLayout.LayoutParams, which every widget view sets in its
      // constructor.
      var lp = (FrameLayout.LayoutParams)self.LayoutParameters;
      // Logical units are converted to pixels, rounded and clamped at zero. For example, a width
      // of 100.4 at density 2.625 gives 263.55, which becomes 264.
      lp.Width = (int)Math.Max(0, Math.Round(widget.Width * factory.Density));
      lp.Height = (int)Math.Max(0, Math.Round(widget.Height * factory.Density));
      // Assigning the parameters back makes the view lay out again at the new size.
      self.LayoutParameters = lp;
      self.SetX(widget.X * factory.Density);
      self.SetY(widget.Y * factory.Density);
    }

    internal static global::Android.Graphics.Color ToAndroidColor(this RgbaColor color) => new global::Android.Graphics.Color(color.R, color.G, color.B, color.A);

    internal static string Dump(this global::Android.Views.View v, string depth = "") {
      // Each view adds one line such as "TextView(x:0, y:0, w:10, h:20)", and children are
      // indented two more spaces per level.
      string ret = depth + v.GetType().Name + "(x:" + v.GetX() + ", y:" + v.GetY() + ", w:" + v.Width + ", h:" + v.Height + ")\n";
      global::Android.Views.ViewGroup? vg = v as global::Android.Views.ViewGroup;
      if(vg != null) {
        for(int i = 0; i < vg.ChildCount; i++) {
          ret += Dump(vg.GetChildAt(i), depth + "  ");
        }
      }
      return ret;
    }

    internal static void ReturnViewChildren(this FrameLayout view, ViewFactory factory) {
      // The children are copied first because RemoveAllViews empties the list that GetChildAt
      // reads.
      List<global::Android.Views.View> views = new();
      for(int i = 0; i < view.ChildCount; i++) {
        views.Add(view.GetChildAt(i));
      }
      view.RemoveAllViews();
      foreach(var v in views) {
        if(v is IWidgetView wv) {
          // Unbinding before pooling lets the view clear its widget subscriptions. Children that
          // are not widget views are removed but not pooled.
          wv.Widget = null;
          factory.ReturnView(wv);
        }
      }
    }

    public static void BasicSubscriptions<TView>(this AWidget widget, TView view, ViewFactory factory, Utils.CompositeDisposable disposables) where TView: global::Android.Views.View, IWidgetView {
      disposables.Add(widget.PositionValue.Subscribe(() => view.ApplyPosition(view.Widget, factory)));
      disposables.Add(widget.SizeValue.Subscribe(() => view.ApplyPosition(view.Widget, factory)));
      // Invisible hides the view but keeps its layout space.
      disposables.Add(widget.VisibleValue.Subscribe(v => view.AndroidView.Visibility = v ? global::Android.Views.ViewStates.Visible : global::Android.Views.ViewStates.Invisible));
    }
  }
}
