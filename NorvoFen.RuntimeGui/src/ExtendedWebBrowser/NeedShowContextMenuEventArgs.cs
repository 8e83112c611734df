/*
 * Describes a request to show a context menu: its kind, screen position, the COM object for
 * command status and the object at that point, with ShowContextMenu left for handlers to set.
 */
using System;
using System.Drawing;

using NorvoFen.RuntimeGui.MiscTools;

namespace NorvoFen.RuntimeGui.ExtendedWebBrowser
{
    public class NeedShowContextMenuEventArgs : EventArgs
    {
        public NeedShowContextMenuEventArgs(NativeMethods.ContextMenuKind contextMenuKind, Point position,
            stdole.IUnknown queryForStatus, stdole.IDispatch objectAtScreenCoordinates)
        {
            ContextMenuKind = contextMenuKind;
            Position = position;
            QueryForStatus = queryForStatus;
            ObjectAtScreenCoordinates = objectAtScreenCoordinates;
        }
        /// <summary>
        /// The only writable property; it stays false unless a handler sets it.
        /// </summary>
        public bool ShowContextMenu
        {
            get;
            set;
        }

        public NativeMethods.ContextMenuKind ContextMenuKind
        {
            get;
            private set;
        }

        public Point Position
        {
            get;
            private set;
        }

        public stdole.IUnknown QueryForStatus
        {
            get;
            private set;
        }

        public stdole.IDispatch ObjectAtScreenCoordinates
        {
            get;
            private set;
        }
    }
}
