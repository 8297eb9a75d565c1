/*
 * Builds a web page screen from a top menu with a close callback, a browser and a thin progress
 * bar, optionally with an extension widget added next to them. Url, Html and OnNavigating forward
 * straight to the browser, while OnNavigated and the progress bar are driven by subscriptions to
 * the browser's values.
 */
using System;
using System.Collections.Generic;
using Misalio;
using Widgets.Core;
using Widgets.Ext;

namespace CalroVio.NewPages;

internal class WebPageWidget : DefaultPageWidgetBase
{
    private readonly Widgets.Browser.BrowserWidget _browser;

    public string Url
    {
        get => _browser.Url;
        set => _browser.Url = value;
    }

    public string Html
    {
        get => _browser.Html;
        set => _browser.Html = value;
    }

    public Func<string, bool> OnNavigating
    {
        get => _browser.CanNavigateToValue.Value;
        set => _browser.CanNavigateToValue.Value = value;
    }

    public Action<string> OnNavigated { get; internal set; }

    public Action CloseAction;
    
    public WebPageWidget(
        string title,
        TorlaToContainer servicesContainer,
        AWidget extension) : base(servicesContainer.ImageRepository)
    {
        var safeAreaInsetsTop = (float)servicesContainer.PlatformInfo.SafeAreaInsetsTop;
        var topMenu1 = new WhiteTopMenuWidget(
            servicesContainer.ImageRepository,
            title,
            safeAreaInsetsTop,
            () => CloseAction?.Invoke()
        );
        var progress = new ProgressWidget
        {
            Visible = false,
            LayoutParams = new LayoutOpt
            {
                Height = 3,
                Bottom = -3, // to overlap the border line
            },
        };
        _browser = new Widgets.Browser.BrowserWidget
        {
            LayoutParams = new LayoutOpt
            {
                Order = 10,
            },
        };
        _browser.CurrentUrlValue.Subscribe(it =>
        {
            // Runs on each CurrentUrlValue notification and reads OnNavigated at that moment, so
            // OnNavigated may be set after construction.
            OnNavigated?.Invoke(it);
        });

        _browser.Credentials = new Dictionary<string, (string Username, string Password)>
        {
            ["staging.example"] = ("dev", "<password>"),
        };
        _browser.ProgressValue.Subscribe(() =>
        {
            var value = _browser.Progress;
            // The bar shows only strictly between 0 and 100: 45 shows it at 45 percent, while 0 or
            // 100 hide it and leave its last Progress unchanged.
            var progressing = 0 < value && value < 100;
            if (progressing)
            {
                progress.Progress = value;
                progress.Visible = true;
            }
            else
            {
                progress.Visible = false;
            }
        });
        var content = new VerticalGridWidget
        {
            Widgets = (_browser, topMenu1, progress),
        };

        // The extension is listed after content; without one, the content grid is the only child.
        if (extension != null)
        {
            Widgets = (content, extension);
        }
        else
        {
            Widgets = content;
        }
    }
}
