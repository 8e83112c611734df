/*
 * Reports a completed browser navigation with its URL, automation object and whether it happened
 * in the top frame.
 */
using System;

namespace NorvoFen.RuntimeGui.ExtendedWebBrowser
{
    public class BrowserExtendedNavigatedEventArgs : EventArgs
    {
        private readonly bool _isTopFrame;
        public Uri Url { get; private set; }
        public object AutomationObject
        {
            get;
            private set;
        }

        public BrowserExtendedNavigatedEventArgs(
            object automation,
            Uri url,
            bool isTopFrame)
        {
            Url = url;
            _isTopFrame = isTopFrame;
            AutomationObject = automation;
        }

        /// <summary>
        /// Negates the constructor's top-frame flag, so it is true for a child frame's navigation.
        /// </summary>
        public bool IsInsideFrame
        {
            get { return (!_isTopFrame); }
        }
    }
}
