/*
 * Hosts a stack of Android WebViews inside a FrameLayout, where the last child is the active page
 * and each popup window is pushed on top of the page that opened it. Loading a page through HTML
 * or a URL first tears down the whole stack and then creates one fresh WebView. Chrome and view
 * clients are built with delegates pointing back into this control, so progress, page start and
 * finish, URL filtering, Basic auth and popup open and close all land in private handlers here.
 * Those handlers update the CanGoBack, Progress and CurrentUrl properties, which raise their
 * change events only when the value really changes. A JavaScript bridge replaces window.print so
 * that pages print through the Android print service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Java.Interop;
using Java.Lang;
using Uri = Android.Net.Uri;
using Android.App;
using Android.Graphics;
using Android.Print;
using Android.OS;

namespace BrowserView.Droid
{
    public class BrowserView : FrameLayout
    {
        private bool _canGoBack;
        /// <summary> Czy aktywna strona WWW ma element historii do którego można wrócić. </summary>
        public bool CanGoBack
        {
            get => _canGoBack;
            private set => Setter(ref _canGoBack, value, ()=> CanGoBackChanged?.Invoke());
        }
        public event Action CanGoBackChanged;

        private int _progress;
        /// <summary> Postęp ładowania aktualnej strony (0-100). </summary>
        public int Progress
        {
            get => _progress;
            private set => Setter(ref _progress, value, () => ProgressChanged?.Invoke());
        }
        public event Action ProgressChanged;

        private string _currentUrl;
        public string CurrentUrl
        {
            get => _currentUrl;
            private set => Setter(ref _currentUrl, value, () => CurrentUrlChanged?.Invoke());
        }
        public event Action CurrentUrlChanged;

        /// <summary>
        /// The top of the stack wins, so while a popup is open this returns the popup and not the
        /// page that opened it; null when the stack is empty.
        /// </summary>
        private Android.Webkit.WebView ActiveWebView => (this.ChildCount > 0)
            ? GetChildAt(ChildCount - 1) as Android.Webkit.WebView
            : null;

        /// <summary> Callback do sprawdzania czy adres url strony jaką można załadować jest dostępny. </summary>
        public Func<string, bool> CanNavigateTo;

        /// <summary> Przechowuje informacje uwierzytelniania dla stron z logowaniem Basic.</summary>
        public Dictionary<string, (string username, string password)> Credentials = new Dictionary<string, (string username, string password)>();

        public BrowserView(Context context) : base(context)
        {
            // Ustawienie tła i parametrów kontrolki.
            this.LayoutParameters = new FrameLayout.LayoutParams( 0, 0 );
            this.SetBackgroundColor(Color.White);

            // Zamknięcie otwartych stron WWW.
            CloseAllPages();
        }

        /// <summary>
        /// Also run from the constructor, where there are no children yet, so there it only resets
        /// the state.
        /// </summary>
        public void CloseAllPages()
        {
            // Zatrzymaj wszystkie WebViewe.
            var childViews = Enumerable.Range(0, this.ChildCount).Select(index => this.GetChildAt(index)).ToList();
            foreach (var aView in childViews)
            {
                if (aView is Android.Webkit.WebView webView)
                    webView.StopLoading();
            }

            // Usuń, zwolnij wszystkie WebViewe.
            this.RemoveAllViews();
            // Views are destroyed only after they are detached from the layout.
            foreach (var aView in childViews)
                (aView as Android.Webkit.WebView)?.Destroy();

            // Wyzeruj stan kontrolki.
            CurrentUrl = "";
            // These go through Setter, so each event fires only when the value differs, e.g.
            // Progress 0 to 0 raises nothing.
            CanGoBack = false;
            Progress = 0;
        }

        public void LoadPageFromHtml(string html, string baseUrl)
        {
            CloseAllPages();

            CreateWebView();
            ActiveWebView.LoadDataWithBaseURL(baseUrl, html, "text/html", "utf-8", null);
        }

        public void LoadPageFromUrl(string url)
        {
            CloseAllPages();

            CreateWebView();
            // A null or empty URL still leaves one blank WebView on the stack.
            if (!string.IsNullOrEmpty(url))
                ActiveWebView.LoadUrl(url);
        }

        /// <summary>
        /// Also handed to the chrome client as the factory for popups, so every popup gets the same
        /// settings, clients and bridge and is pushed on top of the stack.
        /// </summary>
        private Android.Webkit.WebView CreateWebView()
        {
            var webView = new Android.Webkit.WebView(this.Context);
            webView.SetBackgroundColor(Color.White);

            webView.SetWebChromeClient(new CustomWebChromeClient(OnProgressChanged, CreateWebView, CloseWebView));
            webView.SetWebViewClient(new CustomWebViewClient(OnShouldOverrideUrlLoading, OnPageStarted, OnPageFinished, OnReceivedHttpAuthRequest));

            webView.Settings.DomStorageEnabled = true;
            // Needed for the print bridge and the window.close call in GoBack.
            webView.Settings.JavaScriptEnabled = true;
            webView.Settings.BuiltInZoomControls = true;
            webView.Settings.DisplayZoomControls = false;
            webView.Settings.LoadWithOverviewMode = true;
            webView.Settings.UseWideViewPort = true;
            // Without multiple window support the chrome client's OnCreateWindow is not called, so
            // popups would not get their own WebView.
            webView.Settings.SetSupportMultipleWindows(true);

            webView.LayoutParameters = new LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent);
            webView.SetLayerType(LayerType.Hardware, null);

            SetupJavascriptBridge(webView);

            this.AddView(webView);
            return webView;
        }

        public void GoBack()
        {
            // When the active view has no history but a popup is open (more than one child), the
            // popup is asked to close itself; the chrome client's OnCloseWindow then removes it
            // and the opener becomes active again.
            if (ActiveWebView != null && ActiveWebView.CanGoBack())
                ActiveWebView.GoBack();
            else if (this.ChildCount > 1)
                ActiveWebView.EvaluateJavascript("window.close()", null);
        }

        public void GoForward()
        {
            if (ActiveWebView != null && ActiveWebView.CanGoForward())
                ActiveWebView.GoForward();
        }

        public void ReloadPage()
        {
            ActiveWebView?.Reload();
        }

        /// <summary>
        /// Runs at creation and again on every page start and finish, because the window.print
        /// override lives in the page's script state and a new document starts without it.
        /// </summary>
        private void SetupJavascriptBridge(Android.Webkit.WebView webView)
        {
            if (webView == null)
                return;

            webView.AddJavascriptInterface(new CustomJavaScriptBridge(PrintPage), "myJsBridge");
            webView.EvaluateJavascript("window.print = function(){ myJsBridge.print(); };", null);
        }

        /// <summary>
        /// Credentials are looked up by host only; an unknown or null host cancels the challenge
        /// rather than leaving it pending.
        /// </summary>
        private void OnReceivedHttpAuthRequest(string host, Action<string, string> proceedHandler, System.Action cancelHandler)
        {
            if (host != null && Credentials.TryGetValue(host, out var authdata))
            {
                var (username, password) = authdata;
                proceedHandler(username, password);
            }
            else
                cancelHandler();
        }

        /// <summary>
        /// Reached through window.close in the page; removing the view makes the next lower WebView
        /// active again.
        /// </summary>
        private void CloseWebView(Android.Webkit.WebView webView)
        {
            // Zamykany WebView powinien być na wierzchu stosu widoków.
            if (webView != ActiveWebView)
                System.Console.WriteLine("### CloseWebView - unexpected active webView");

            RemoveView(webView);
            webView.Destroy();
        }

        private void OnPageStarted(string url)
        {
            try
            {
                // Read from the topmost view, which is not always the view that raised the
                // callback.
                var canGoBack = ActiveWebView?.CanGoBack() ?? false;

                CurrentUrl = url;
                CanGoBack = canGoBack;

                SetupJavascriptBridge(ActiveWebView);
            }
            catch (System.ObjectDisposedException)
            {
                System.Console.WriteLine("### OnPageStarted - ObjectDisposedException");
            }
        }

        private void OnPageFinished(string url)
        {
            try
            {
                var canGoBack = ActiveWebView?.CanGoBack() ?? false;

                CurrentUrl = url;
                CanGoBack = canGoBack;

                SetupJavascriptBridge(ActiveWebView);
            }
            catch (System.ObjectDisposedException)
            {
                System.Console.WriteLine("### OnPageFinished - ObjectDisposedException");
            }
        }

        /// <summary>
        /// WebView treats true as "cancel this navigation", so a URL is blocked only when
        /// CanNavigateTo exists and returns false; with no callback every URL loads.
        /// </summary>
        private bool OnShouldOverrideUrlLoading(string url)
        {
            if (this.CanNavigateTo is { } canNavigateTo)
                return canNavigateTo(url) is false;

            return false;
        }

        private void OnProgressChanged(int newProgress) => this.Progress = newProgress;

        /// <summary>
        /// Called from the JavaScript bridge, whose calls arrive off the UI thread, so the work is
        /// posted to the Activity's UI thread; the Context must therefore be an Activity.
        /// </summary>
        public void PrintPage()
        {
            ((Activity)Context).RunOnUiThread(() =>
            {
                try
                {
                    var printManager = (PrintManager)Context.GetSystemService(Context.PrintService);
                    // Prints whatever page is on top of the stack at the moment the posted action
                    // runs.
                    var printAdapter = ActiveWebView.CreatePrintDocumentAdapter("Web page");
                    var printAttributes = new PrintAttributes.Builder().Build();
                    printManager.Print("Print web page", printAdapter, printAttributes);
                }
                catch
                {
                    // Ignoruj błędy.
                }
            });
        }

        /// <summary>
        /// Compares with object.Equals, so for strings equal text counts as no change and null is
        /// handled on both sides.
        /// </summary>
        private static void Setter<T>(ref T field, T value, System.Action changed)
        {
            if (!Equals(field, value))
            {
                field = value;
                changed?.Invoke();
            }
        }
    }

    /// <summary>
    /// Exposed to page script as myJsBridge; each print call is forwarded to the delegate given by
    /// BrowserView.
    /// </summary>
    public class CustomJavaScriptBridge : Java.Lang.Object
    {
        readonly System.Action _printAction;

        public CustomJavaScriptBridge(System.Action printAction) => _printAction = printAction;

        /// <summary>
        /// Export fixes the Java method name to print, and JavascriptInterface makes it callable
        /// from script.
        /// </summary>
        [Android.Webkit.JavascriptInterface, Export("print")]
        public void Print() => _printAction();
    }

    /// <summary>
    /// Holds delegates from BrowserView so popup creation, popup closing and progress reports act
    /// on the owning control's view stack and state.
    /// </summary>
    internal class CustomWebChromeClient : WebChromeClient
    {
        private readonly System.Action<int> _onProgressChanged;
        private readonly Func<Android.Webkit.WebView> _createWebView;
        private readonly System.Action<Android.Webkit.WebView> _closeWebView;

        public CustomWebChromeClient(
            System.Action<int> onProgress,
            Func<Android.Webkit.WebView> createWebView,
            System.Action<Android.Webkit.WebView> closeWebView)
        {
            _onProgressChanged = onProgress;
            _createWebView = createWebView;
            _closeWebView = closeWebView;
        }

        public override bool OnConsoleMessage(ConsoleMessage consoleMessage) 
            => base.OnConsoleMessage(consoleMessage);

        /// <summary>
        /// Returning false refuses the new window, so pages cannot open popups without a user
        /// gesture.
        /// </summary>
        public override bool OnCreateWindow(Android.Webkit.WebView view, bool isDialog, bool isUserGesture, Message resultMsg)
        {
            // Przerwij, bo okno było otwierane automatycznie skryptem.
            if (!isUserGesture)
                return false;

            var newWebView = _createWebView();

            ((Android.Webkit.WebView.WebViewTransport)resultMsg.Obj).WebView = newWebView;
            resultMsg.SendToTarget();

            return true;
        }

        public override void OnCloseWindow(Android.Webkit.WebView window)
        {
            // Fires when page script calls window.close.
            _closeWebView?.Invoke(window);
        }

        public override void OnProgressChanged(Android.Webkit.WebView view, int newProgress)
        {
            // Progress is reported as 0 to 100 for whichever WebView sent it, not only the active
            // one.
            _onProgressChanged(newProgress);
            base.OnProgressChanged(view, newProgress);
        }
    }

    /// <summary>
    /// Adapts WebViewClient callbacks to plain delegates, passing on only the URL or host the
    /// BrowserView handlers need.
    /// </summary>
    internal class CustomWebViewClient : WebViewClient
    {
        private readonly Func<string, bool> _shouldOverrideUrlLoading;
        private readonly Action<string> _onPageStarted;
        private readonly Action<string> _onPageFinished;
        private readonly Action<string, Action<string, string>, System.Action> _onReceivedHttpAuthRequest;

        public CustomWebViewClient(
            Func<string, bool> shouldOverrideUrlLoading,
            Action<string> onPageStarted,
            Action<string> onPageFinished,
            Action<string, Action<string, string>, System.Action> onReceivedHttpAuthRequest)
        {
            _shouldOverrideUrlLoading = shouldOverrideUrlLoading;
            _onPageStarted = onPageStarted;
            _onPageFinished = onPageFinished;
            _onReceivedHttpAuthRequest = onReceivedHttpAuthRequest;
        }

        public override bool ShouldOverrideUrlLoading(Android.Webkit.WebView view, string url) 
            => _shouldOverrideUrlLoading(url);

        public override WebResourceResponse ShouldInterceptRequest(Android.Webkit.WebView view, IWebResourceRequest request)
        {
            return base.ShouldInterceptRequest(view, request);
        }

        public override void OnLoadResource(Android.Webkit.WebView view, string url)
        {
            base.OnLoadResource(view, url);
        }

        public override void OnPageStarted(Android.Webkit.WebView view, string url, Bitmap favicon)
        {
            _onPageStarted(url);
            base.OnPageStarted(view, url, favicon);
        }

        public override void OnPageFinished(Android.Webkit.WebView view, string url)
        {
            _onPageFinished(url);
            base.OnPageFinished(view, url);
        }

        public override void OnReceivedHttpAuthRequest(Android.Webkit.WebView view, HttpAuthHandler handler, string host, string realm)
        {
            // The handler's Proceed and Cancel are passed as delegates so that BrowserView decides
            // which one to call; exactly one of them is invoked for each challenge.
            _onReceivedHttpAuthRequest(host, handler.Proceed, handler.Cancel);
        }
    }
}
