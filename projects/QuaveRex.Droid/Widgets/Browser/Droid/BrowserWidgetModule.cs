/*
 * Registers a browser view with the view factory and binds it to a BrowserWidget model in both
 * directions. When a widget is assigned, the view drops its old subscriptions, resets the widget's
 * navigation state, and follows the widget's URL, HTML, credentials and navigation rule, while
 * wiring the widget's back, forward, reload and print callbacks to its own methods. Progress,
 * current URL and back-history changes from the view flow back into whichever widget is bound at
 * that moment.
 */
using System;
using Widgets.Core;
using Widgets.Droid;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Utils;
using Android.Util;
using Widgets.Browser.DroidLib;
using Android.Net;
using Widgets.Browser;
using Android.Content;
using Android.Runtime;
using Java.Lang;
using BrowserView.Droid;
using Exception = System.Exception;

namespace Widgets.Browser.Droid
{
    public class BrowserWidgetModule
    {
        public static void Register(ViewFactory viewFactory)
        {
            // The factory lambda builds a fresh view for each request and hands it the factory,
            // which supplies its Android context.
            viewFactory.RegisterView<BrowserWidget, BrowserWidgetView>(vf => new BrowserWidgetView(vf));
        }
    }

    public class BrowserWidgetView : BrowserView.Droid.BrowserView, IWidgetView
    {
        private readonly ViewFactory _factory;
        private readonly CompositeDisposable _disposables = new CompositeDisposable();

        public readonly BindableValue<BrowserWidget> WidgetValue = new BindableValue<BrowserWidget>();

        public View AndroidView => this;

        public AWidget Widget
        {
            get { return this.WidgetValue.Value; }
            // The cast throws if any other AWidget type is assigned, so this view only accepts
            // BrowserWidget models.
            set { this.WidgetValue.Value = (BrowserWidget)value; }
        }

        public BrowserWidgetView(ViewFactory factory) : base(factory.Context)
        {
            this._factory = factory;
            // Both size values start at zero.
            LayoutParameters = new FrameLayout.LayoutParams(0, 0); // is sized/positioned by the GUI.
            WidgetValue.Changed += OnWidgetChanged;
            
            // These handlers push the view's own state into the bound widget, and they do nothing
            // while no widget is set.
            this.ProgressChanged += this.BrowserWidgetView_ProgressChanged;
            this.CurrentUrlChanged += this.BrowserWidgetView_CurrentUrlChanged;
            this.CanGoBackChanged += this.BrowserWidgetView_CanGoBackChanged;
        }

        private void OnWidgetChanged()
        {

            // Clearing first releases the previous widget's subscriptions and callback
            // registrations, so only the current widget stays connected, and a null widget leaves
            // the view unbound.
            this._disposables.Clear();
            var widget = WidgetValue.Value;
            if (widget == null) return;

            // The widget's state is reset before subscribing, so it does not keep values from a
            // page it no longer shows.
            widget.CanGoBack = false;
            widget.Progress = 0;
            widget.CanPrint = true;

            widget.BasicSubscriptions(this, this._factory, _disposables);

            widget.UrlValue.Subscribe(OnUrlChanged, _disposables);
            widget.HtmlValue.Subscribe(OnHtmlChanged, _disposables);
            widget.CredentialsValue.Subscribe(OnCredentialsChanged, _disposables);
            widget.CanNavigateToValue.Subscribe(it =>
            {
                this.CanNavigateTo = it;
            }, _disposables);

            // Each Add returns a registration that is kept in _disposables, so it is removed on
            // the next widget change.
            _disposables.Add(widget.GoBackCallback.Add(GoBack));
            _disposables.Add(widget.GoForwardCallback.Add(GoForward));
            _disposables.Add(widget.ReloadCallback.Add(ReloadPage));
            _disposables.Add(widget.PrintCallback.Add(PrintPage));
        }

        bool TryGetWidget(out BrowserWidget browser)
        {
            browser = this.WidgetValue.Value;
            return browser != null;
        }

        private void BrowserWidgetView_CurrentUrlChanged()
        {
            if (TryGetWidget(out var browser)) browser.CurrentUrl = this.CurrentUrl;
        }

        private void BrowserWidgetView_ProgressChanged()
        {
            if (TryGetWidget(out var browser)) browser.Progress = this.Progress;
        }

        private void BrowserWidgetView_CanGoBackChanged()
        {
            if (TryGetWidget(out var browser)) browser.CanGoBack = this.CanGoBack;
        }

        private void OnUrlChanged()
        {
            if (!TryGetWidget(out var browser)) return;
            var url = browser.UrlValue.Value;
            // A null or empty URL leaves the current page as it is.
            if (string.IsNullOrEmpty(url)) return;

            // HTML has priority, so do not load url
            if (!string.IsNullOrEmpty(browser.HtmlValue.Value)) return;

            LoadPageFromUrl(url);
        }

        private void OnHtmlChanged()
        {
            if (!TryGetWidget(out var browser)) return;

            var html = browser.HtmlValue.Value;
            if (string.IsNullOrEmpty(html)) return;
            
            LoadPageFromHtml(html, "");

        }

        private void OnCredentialsChanged()
        {
            if (!TryGetWidget(out var browser)) return;
            // Entries are replaced rather than merged, so hosts dropped from the widget do not
            // remain. For example, going from hosts {a, b} to {b} leaves only b, and null
            // credentials leave the set empty.
            Credentials.Clear();
            if (browser.Credentials != null)
            {
                foreach (var (host, credential) in browser.Credentials)
                {
                    this.Credentials[host] = credential;
                }
            }
        }
    }

    /// <summary>
    /// Whatever value it receives is discarded.
    /// </summary>
    public class ValueCallback : Java.Lang.Object, IValueCallback
    {
        public void OnReceiveValue(Java.Lang.Object value)
        {
            
        }
    }
}
