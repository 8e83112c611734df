/*
 * Cancelable event data for a failed browser navigation, holding the URL, status code, navigation
 * context and an automation object. All of these are set once in the constructor. AutomationObject
 * is the only one with a setter, so besides the inherited Cancel flag it is the one thing a
 * handler can change.
 */
using System;
using System.ComponentModel;
using System.Security.Permissions;
using System.Web;

namespace NorvoFen.RuntimeGui.UI.ExtendedWebBrowser
{
    public class BrowserExtendedNavigateErrorEventArgs : CancelEventArgs
    {
        private readonly Uri _url;
        private readonly UrlContext _navigationContext;
        /// <summary>
        /// This field is not readonly, unlike the others, because AutomationObject exposes a setter
        /// for it.
        /// </summary>
        private object _pDisp;
        private readonly NavigateErrorStatusCode _statusCode;

        public Uri Url
        {
            get
            {
                return _url;
            }
        }

        public UrlContext NavigationContext
        {
            get
            {
                return _navigationContext;
            }
        }

        public object AutomationObject
        {
            get
            {
                return _pDisp;
            }
            set
            {
                _pDisp = value;
            }
        }

        public NavigateErrorStatusCode StatusCode
        {
            get
            {
                return _statusCode;
            }
        }

        /// <summary>
        /// Initializes a new instance of the BrowserExtendedNavigateErrorEventArgs class.
        /// </summary>
        public BrowserExtendedNavigateErrorEventArgs(object automation,
            Uri url,
            NavigateErrorStatusCode statusCode,
            UrlContext navigationContext)
        {
            // The arguments are stored as given, with no null checks, so Url and AutomationObject
            // may be null.
            _url = url;
            _statusCode = statusCode;
            this._navigationContext = navigationContext;
            _pDisp = automation;
        }

    }

}
