/*
 * Holds the bindable state of an embedded web page. It covers what to load, the address in use,
 * load progress and history flags, a credentials map, and a navigation filter, plus callbacks for
 * back, forward, reload and print.
 */
using System;
using System.Collections.Generic;
using Widgets.Core;

namespace Widgets.Browser {
    /// <summary>A web page: the view loads Html, or Url when Html is empty.</summary>
    public class BrowserWidget : AWidget {
        public readonly BindableValue<string> UrlValue = new BindableValue<string>("");
        public readonly BindableValue<string> HtmlValue = new BindableValue<string>("");
        /// <summary>
        /// A value separate from Url, so setting one does not change the other.
        /// </summary>
        public readonly BindableValue<string> CurrentUrlValue = new BindableValue<string>("");
        public readonly BindableValue<int> ProgressValue = new BindableValue<int>(0);
        public readonly BindableValue<bool> CanGoBackValue = new BindableValue<bool>(false);
        public readonly BindableValue<bool> CanPrintValue = new BindableValue<bool>(false);
        /// <summary>
        /// Null until set; nothing in this class reads the keys or the string pairs.
        /// </summary>
        public readonly BindableValue<Dictionary<string, (string, string)>?> CredentialsValue = new BindableValue<Dictionary<string, (string, string)>?>(null);
        /// <summary>
        /// The default filter allows every address.
        /// </summary>
        public readonly BindableValue<Func<string, bool>> CanNavigateToValue = new BindableValue<Func<string, bool>>(_ => true);

        /// <summary>
        /// A callback carries no value; Fire runs whichever handlers were added.
        /// </summary>
        public readonly Callback GoBackCallback = new Callback();
        public readonly Callback GoForwardCallback = new Callback();
        public readonly Callback ReloadCallback = new Callback();
        public readonly Callback PrintCallback = new Callback();

        public string Url {
            get => UrlValue.Value;
            set => UrlValue.Value = value;
        }

        public string Html {
            get => HtmlValue.Value;
            set => HtmlValue.Value = value;
        }

        public string CurrentUrl {
            get => CurrentUrlValue.Value;
            set => CurrentUrlValue.Value = value;
        }

        public int Progress {
            get => ProgressValue.Value;
            set => ProgressValue.Value = value;
        }

        public bool CanGoBack {
            get => CanGoBackValue.Value;
            set => CanGoBackValue.Value = value;
        }

        public bool CanPrint {
            get => CanPrintValue.Value;
            set => CanPrintValue.Value = value;
        }

        public Dictionary<string, (string, string)>? Credentials {
            get => CredentialsValue.Value;
            set => CredentialsValue.Value = value;
        }
    }
}
