/*
 * Shows a web widget's content in a WebView with JavaScript on. Assigning Widget rebinds the view:
 * old subscriptions are dropped, then the widget's common bindings and its content stream are
 * attached.
 */
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Java.Lang;
using Widgets.Core;
using Utils;
using Paint = Android.Graphics.Paint;

using static Widgets.Core.WidgetUtils;

namespace Widgets.Droid;

class WebBrowserWidgetView : WebView, IWidgetView {
    readonly CompositeDisposable _disposables = new();

    public readonly BindableValue<WebBrowserWidget?> WidgetValue = new(null);

    public WebBrowserWidgetView(ViewFactory factory) : base(factory.Context) {
        _factory = factory;

        LayoutParameters = new FrameLayout.LayoutParams(0, 0);
        Settings.JavaScriptEnabled = true;
        WidgetValue.Changed += OnWidgetChanged;
    }

    void OnWidgetChanged() {
        // Dropping old subscriptions first means a replaced or cleared widget stops driving this
        // view, even when the new value is null.
        _disposables.Clear();
        if (WidgetValue.Value is not { } widget) return;
        widget.BasicSubscriptions(this, _factory, _disposables);
        widget.ContentValue.Subscribe(OnContentChanged, _disposables);
    }

    void OnContentChanged(string? content) {
        if (string.IsNullOrWhiteSpace(content)) {
            LoadData("", null, null);
        } else if (System.Uri.TryCreate(content, System.UriKind.Absolute, out _)) {
            LoadUrl(content);
        } else {
            LoadData(content, null, null);
        }
    }

    readonly ViewFactory _factory;
    public View AndroidView => this;

    public AWidget? Widget {
        get => WidgetValue.Value;
        set => WidgetValue.TrySetValue(value);
    }
}
