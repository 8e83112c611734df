/*
 * Carries the URL, error status code and navigation context of a failed browser navigation; being
 * a CancelEventArgs, it lets a handler set Cancel.
 */
using System;
using System.ComponentModel;

namespace NorvoFen.RuntimeGui.ExtendedWebBrowser
{
    public class BrowserExtendedNavigateErrorEventArgs : CancelEventArgs
    {
        public Uri Url { get; private set; }
        public UrlContext NavigationContext { get; private set; }
        /// <summary>
        /// The only settable property besides Cancel, so handlers may replace the automation object
        /// passed in.
        /// </summary>
        public object AutomationObject
        {
            get;
            set;
        }

        public NavigateErrorStatusCode StatusCode
        {
            get;
            private set;
        }

        public BrowserExtendedNavigateErrorEventArgs(
            object automation,
            Uri url,
            NavigateErrorStatusCode statusCode,
            UrlContext navigationContext)
        {
            Url = url;
            StatusCode = statusCode;
            NavigationContext = navigationContext;

            AutomationObject = automation;
        }
    }
}
