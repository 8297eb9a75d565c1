// Stand-in for Mono.Android's Android.Webkit: a WebView that fetches nothing but calls its clients back as a page loads and is redirected.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Print;
using Android.Runtime;
using Android.Widget;

namespace Android.Webkit;

public interface IValueCallback : IJavaObject
{
    void OnReceiveValue(Java.Lang.Object? value);
}

public interface IWebResourceRequest : IJavaObject
{
    Android.Net.Uri? Url { get; }
    bool IsRedirect { get; }
}

[AttributeUsage(AttributeTargets.Method)]
public sealed class JavascriptInterfaceAttribute : Attribute { }

public class WebView : AbsoluteLayout
{
    private readonly List<string> _history = new();
    private int _index = -1;

    public WebView(Context? context) : base(context) { }

    public WebSettings Settings { get; } = new();
    public WebViewClient? WebViewClient { get; private set; }
    public WebChromeClient? WebChromeClient { get; private set; }
    public string? Url { get; private set; }
    public int Progress { get; private set; }

    // Stand-in: the data given to LoadData / LoadDataWithBaseURL (null after LoadUrl); the AddJavascriptInterface objects.
    public string? LoadedData { get; private set; }
    public Dictionary<string, Java.Lang.Object> JavascriptInterfaces { get; } = new();

    public void SetWebViewClient(WebViewClient client) => WebViewClient = client;
    public void SetWebChromeClient(WebChromeClient? client) => WebChromeClient = client;
    public void LoadUrl(string url) => Load(url, null);
    public void LoadData(string data, string? mimeType, string? encoding) => Load("data:" + (mimeType ?? "text/html") + "," + Uri.EscapeDataString(data), data);

    public void LoadDataWithBaseURL(string? baseUrl, string data, string? mimeType, string? encoding, string? historyUrl)
        => Load(string.IsNullOrEmpty(baseUrl) ? "about:blank" : baseUrl, data);

    // Stand-in: the page navigates (a redirect, or a link when isRedirect is false) to the url. The client's
    // ShouldOverrideUrlLoading is asked first; the page loads only when it answers false. Returns whether it loaded.
    public bool Redirect(string url, bool isRedirect = true)
    {
        if (WebViewClient?.ShouldOverrideUrlLoading(this, new WebResourceRequest(url, isRedirect)) == true)
            return false;
        Load(url, null);
        return true;
    }

    // Stand-in: the page asks for HTTP basic authentication; the client answers through the returned handler.
    public HttpAuthHandler ReceiveHttpAuthRequest(string host, string realm)
    {
        var handler = new HttpAuthHandler();
        WebViewClient?.OnReceivedHttpAuthRequest(this, handler, host, realm);
        return handler;
    }

    /// <summary>
    /// Both do nothing here. On Android, StopLoading halts the current load and Destroy releases
    /// the view, which must not be used afterwards.
    /// </summary>
    public void StopLoading() { }
    public void Destroy() { }
    public void Reload() => Show(Url);
    public bool CanGoBack() => _index > 0;
    public bool CanGoForward() => _index < _history.Count - 1;
    public void GoBack() { if (CanGoBack()) Show(_history[--_index]); }
    public void GoForward() { if (CanGoForward()) Show(_history[++_index]); }
    /// <summary>
    /// The callback always receives null here. Android runs the script in the page and passes its
    /// result as a JSON-encoded string.
    /// </summary>
    public void EvaluateJavascript(string script, IValueCallback? resultCallback) => resultCallback?.OnReceiveValue(null);
    public void AddJavascriptInterface(Java.Lang.Object obj, string interfaceName) => JavascriptInterfaces[interfaceName] = obj;
    /// <summary>
    /// The adapter here has no overrides, so it lays out and writes nothing. Android's adapter
    /// prints the page content.
    /// </summary>
    public PrintDocumentAdapter CreatePrintDocumentAdapter(string documentName) => new WebPrintDocumentAdapter();

    private void Load(string url, string? data)
    {
        LoadedData = data;
        _history.RemoveRange(_index + 1, _history.Count - _index - 1);
        _history.Add(url);
        _index = _history.Count - 1;
        Show(url);
    }

    /// <summary>
    /// The whole load runs synchronously inside the calling method here. Progress jumps from 10 to
    /// 100 and the ShouldInterceptRequest answer is ignored. Android fetches the page
    /// asynchronously and reports through the clients later.
    /// </summary>
    private void Show(string? url)
    {
        if (url == null)
            return;
        Url = url;
        Progress = 10;
        WebViewClient?.OnPageStarted(this, url, null);
        WebChromeClient?.OnProgressChanged(this, 10);
        WebViewClient?.ShouldInterceptRequest(this, new WebResourceRequest(url, false));
        WebViewClient?.OnLoadResource(this, url);
        Progress = 100;
        WebChromeClient?.OnProgressChanged(this, 100);
        WebViewClient?.OnPageFinished(this, url);
    }

    public sealed class WebViewTransport : Java.Lang.Object
    {
        public WebView? WebView { get; set; }
    }

    private sealed class WebPrintDocumentAdapter : PrintDocumentAdapter { }

    private sealed class WebResourceRequest(string url, bool isRedirect) : Java.Lang.Object, IWebResourceRequest
    {
        public Android.Net.Uri? Url { get; } = Android.Net.Uri.Parse(url);
        public bool IsRedirect { get; } = isRedirect;
    }
}

public class WebSettings : Java.Lang.Object
{
    internal WebSettings() { }
    public bool DomStorageEnabled { get; set; }
    public bool JavaScriptEnabled { get; set; }
    public bool BuiltInZoomControls { get; set; }
    public bool DisplayZoomControls { get; set; } = true;
    public bool LoadWithOverviewMode { get; set; }
    public bool UseWideViewPort { get; set; }
    public bool SupportMultipleWindows { get; private set; }
    public void SetSupportMultipleWindows(bool support) => SupportMultipleWindows = support;
}

public class WebViewClient : Java.Lang.Object
{
    public virtual bool ShouldOverrideUrlLoading(WebView? view, IWebResourceRequest? request) => ShouldOverrideUrlLoading(view, request?.Url?.ToString());
    public virtual bool ShouldOverrideUrlLoading(WebView? view, string? url) => false;
    public virtual WebResourceResponse? ShouldInterceptRequest(WebView? view, IWebResourceRequest? request) => null;
    public virtual void OnLoadResource(WebView? view, string? url) { }
    public virtual void OnPageStarted(WebView? view, string? url, Bitmap? favicon) { }
    public virtual void OnPageFinished(WebView? view, string? url) { }
    public virtual void OnReceivedHttpAuthRequest(WebView? view, HttpAuthHandler? handler, string? host, string? realm) => handler?.Cancel();
}

public class WebChromeClient : Java.Lang.Object
{
    public virtual bool OnConsoleMessage(ConsoleMessage? consoleMessage) => false;
    public virtual bool OnCreateWindow(WebView? view, bool isDialog, bool isUserGesture, Message? resultMsg) => false;
    public virtual void OnCloseWindow(WebView? window) { }
    public virtual void OnProgressChanged(WebView? view, int newProgress) { }
}

public class ConsoleMessage : Java.Lang.Object { }

public class WebResourceResponse : Java.Lang.Object { }

public class HttpAuthHandler : Java.Lang.Object
{
    internal HttpAuthHandler() { }

    // Stand-in: the answer: the credentials given to Proceed, or Cancelled.
    public (string? Username, string? Password)? Credentials { get; private set; }
    public bool Cancelled { get; private set; }

    public void Proceed(string? username, string? password) => Credentials = (username, password);
    public void Cancel() => Cancelled = true;
}

public class CookieManager : Java.Lang.Object
{
    private CookieManager() { }
    public static CookieManager? Instance { get; } = new();

    // Stand-in: how many times all cookies were removed.
    public int Removals { get; private set; }

    public void RemoveAllCookie() => Removals++;
    public void RemoveSessionCookie() { }
    /// <summary>
    /// The callback always receives null here. Android passes a Boolean telling whether any cookies
    /// were removed.
    /// </summary>
    public void RemoveAllCookies(IValueCallback? callback) { Removals++; callback?.OnReceiveValue(null); }
    public void Flush() { }
}

public sealed class CookieSyncManager : Java.Lang.Object
{
    private CookieSyncManager() { }
    public static CookieSyncManager? Instance { get; } = new();
    public void StartSync() { }
    public void StopSync() { }
    public void Sync() { }
}
