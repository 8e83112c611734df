/*
 * Immutable event arguments for MainHeaderBoxPanelEnabler. The default-action arguments carry only
 * the panel. The context-menu arguments add the menu point twice: relative to the panel's client
 * area, and already converted to screen coordinates by the sender.
 */
using System;
using System.Drawing;
using SolsaRel.Specialized.General;

namespace SolsaRel.Specialized.MainForm.CustomTree
{
    public class MainHeaderBoxPanelEnablerNeedDoDefaultActionEventArgs : EventArgs
    {
        private readonly HeaderBoxPanel _panel;

        public MainHeaderBoxPanelEnablerNeedDoDefaultActionEventArgs(HeaderBoxPanel panel)
        {
            _panel = panel;
        }

        public HeaderBoxPanel Panel
        {
            get
            {
                return _panel;
            }
        }
    }
    public class MainHeaderBoxPanelEnablerNeedShowContextMenuEventArgs : EventArgs
    {
        private readonly Point _contextMenuClientLocation;
        private readonly Point _contextMenuScreenLocation;
        private readonly HeaderBoxPanel _panel;

        public MainHeaderBoxPanelEnablerNeedShowContextMenuEventArgs(HeaderBoxPanel panel, Point contextMenuClientLocation, Point contextMenuScreenLocation)
        {
            _panel = panel;
            _contextMenuClientLocation = contextMenuClientLocation;
            _contextMenuScreenLocation = contextMenuScreenLocation;
        }

        public HeaderBoxPanel Panel
        {
            get
            {
                return _panel;
            }
        }
        /// <summary>
        /// Relative to Panel's client area, such as a right-click point or the spot below the hover
        /// icon.
        /// </summary>
        public Point ContextMenuClientLocation
        {
            get
            {
                return _contextMenuClientLocation;
            }
        }
        public Point ContextMenuScreenLocation
        {
            get
            {
                return _contextMenuScreenLocation;
            }
        }
    }
}
