/*
 * Holds the four project lifecycle events (check-open, loaded, closing, closed) as
 * FastSmartWeakEvent objects. Subscribers reach them through the properties, and the internal
 * Notify methods raise them. CheckOpen must have a subscriber when it is raised; the others are
 * raised only if someone listens. Assign lets one instance take over another's event objects.
 */
using System;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.CommonInterfaces;
using NorvoFen.LegacyRuntimeBusinessLogic.Properties;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects {
    public sealed class WebProjectEvents {
        /// <summary>
        /// Not readonly because Assign replaces these references.
        /// </summary>
        private FastSmartWeakEvent<WebProjectCheckOpenEventHandler> _checkOpen = new FastSmartWeakEvent<WebProjectCheckOpenEventHandler>();
        private FastSmartWeakEvent<EventHandler> _closed = new FastSmartWeakEvent<EventHandler>();
        private FastSmartWeakEvent<EventHandler> _closing = new FastSmartWeakEvent<EventHandler>();
        private FastSmartWeakEvent<EventHandler> _loaded = new FastSmartWeakEvent<EventHandler>();

        public FastSmartWeakEvent<WebProjectCheckOpenEventHandler> CheckOpen {
            get {
                return _checkOpen;
            }
        }

        public FastSmartWeakEvent<EventHandler> Loaded {
            get {
                return _loaded;
            }
        }

        public FastSmartWeakEvent<EventHandler> Closing {
            get {
                return _closing;
            }
        }

        public FastSmartWeakEvent<EventHandler> Closed {
            get {
                return _closed;
            }
        }

        internal void NotifyCheckOpen(object sender, WebProjectCheckOpenEventArgs e) {
            FastSmartWeakEvent<WebProjectCheckOpenEventHandler> fswe = CheckOpen;
            // A check-open request with no subscriber is treated as an error: an
            // ApplicationException with a resource message is thrown instead of continuing
            // silently.
            if (fswe == null || fswe.IsEmpty) {
                throw new ApplicationException(Resources.Str_WebProject_ProvideAnEventHandlerForTheCheckOpenEvent);
            }
            fswe.Raise(sender, e);
        }

        internal void NotifyLoaded(object sender, EventArgs e) {
            FastSmartWeakEvent<EventHandler> fswe = Loaded;
            // With no subscribers this is a no-op, unlike NotifyCheckOpen.
            if (fswe != null && !fswe.IsEmpty) {
                fswe.Raise(sender, e);
            }
        }

        internal void NotifyClosing(object sender, EventArgs e) {
            FastSmartWeakEvent<EventHandler> fswe = Closing;
            if (fswe != null && !fswe.IsEmpty) {
                fswe.Raise(sender, e);
            }
        }

        internal void NotifyClosed(object sender, EventArgs e) {
            FastSmartWeakEvent<EventHandler> fswe = Closed;
            if (fswe != null && !fswe.IsEmpty) {
                fswe.Raise(sender, e);
            }
        }

        /// <summary>
        /// Copies references, not subscriptions: afterwards both instances share the same four
        /// event objects, so a handler added through either one is raised by both. A null other
        /// throws NullReferenceException.
        /// </summary>
        public void Assign(WebProjectEvents other) {
            _checkOpen = other._checkOpen;
            _closed = other._closed;
            _closing = other._closing;
            _loaded = other._loaded;
        }
    }
}
