/*
 * Adds hover behavior to a HeaderBoxPanel: a clickable icon near its right edge, plus right-click
 * and double-click notifications. Attach must run first, because it stores the panel, hooks its
 * mouse and size events and creates the icon. All later handlers read _panel and _infoLabel.
 * Right-clicks and icon clicks raise NeedShowContextMenu with client and screen points, and
 * double-clicks raise NeedDoDefaultAction. EnableHoverFunctionality toggles the icon and the hover
 * handling without unhooking any events.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using SolsaRel.Skinning;
using SolsaRel.Specialized.General;

namespace SolsaRel.Specialized.MainForm.CustomTree
{
    public sealed class MainHeaderBoxPanelEnabler
    {
        /// <summary>
        /// Set true by Attach regardless of earlier EnableHoverFunctionality calls.
        /// </summary>
        private bool _enabled;
        private PictureBox _infoLabel;
        private HeaderBoxPanel _panel;
        public event EventHandler<MainHeaderBoxPanelEnablerNeedShowContextMenuEventArgs> NeedShowContextMenu;
        public event EventHandler<MainHeaderBoxPanelEnablerNeedDoDefaultActionEventArgs> NeedDoDefaultAction;

        private bool allowHoverMenu
        {
            get
            {
                return _enabled;
            }
        }

        /// <summary>
        /// Every call subscribes another set of handlers to the given panel.
        /// </summary>
        public void Attach(HeaderBoxPanel panel)
        {
            _panel = panel;
            attachForHoverMenu();
            _enabled = true;
            startShowIconTipForNode();
        }

        /// <summary>
        /// Hiding the icon also stops mouse moves from bringing it back, because those handlers
        /// check the same flag.
        /// </summary>
        public void EnableHoverFunctionality(bool enabled)
        {
            _enabled = enabled;
            if (_infoLabel != null)
            {
                _infoLabel.Visible = enabled;
                if (enabled)
                {
                    positionInfoLabel();
                }
            }
        }

        private void OnNeedShowContextMenu(MainHeaderBoxPanelEnablerNeedShowContextMenuEventArgs args)
        {
            EventHandler<MainHeaderBoxPanelEnablerNeedShowContextMenuEventArgs> handler = NeedShowContextMenu;
            if (handler != null)
            {
                handler(this, args);
            }
        }

        private void OnNeedDoDefaultAction(MainHeaderBoxPanelEnablerNeedDoDefaultActionEventArgs args)
        {
            EventHandler<MainHeaderBoxPanelEnablerNeedDoDefaultActionEventArgs> handler = NeedDoDefaultAction;
            if (handler != null)
            {
                handler(this, args);
            }
        }

        private void attachForHoverMenu()
        {
            _panel.MouseMove += panel_MouseMove;
            _panel.MouseLeave += panel_MouseLeave;
            // Right-clicks open the menu at the click point, converted to screen coordinates for
            // the subscriber.
            _panel.MouseClick += (sender, e) => {
                if (e.Button == MouseButtons.Right)
                {
                    this.OnNeedShowContextMenu(
                        new MainHeaderBoxPanelEnablerNeedShowContextMenuEventArgs(_panel, e.Location, _panel.PointToScreen(e.Location)));
                }
            };
            _panel.DoubleClick += (_, __) => this.OnNeedDoDefaultAction(
                new MainHeaderBoxPanelEnablerNeedDoDefaultActionEventArgs(_panel));
            // Re-centers the icon after a resize, but only while hovering is enabled and the icon
            // is showing.
            _panel.SizeChanged += (_, __) => { if (allowHoverMenu) { if (_infoLabel != null && _infoLabel.Visible) { positionInfoLabel(); } } };
        }

        /// <summary>
        /// Shows the icon if it has not been created yet or is currently hidden.
        /// </summary>
        private void panel_MouseMove(object sender, MouseEventArgs e)
        {
            if (allowHoverMenu)
            {
                if (_infoLabel == null || !_infoLabel.Visible)
                {
                    startShowIconTipForNode();
                }
            }
        }

        /// <summary>
        /// Entering the child icon also raises MouseLeave on the panel. The cursor test below keeps
        /// that case from counting as leaving.
        /// </summary>
        private void panel_MouseLeave(object sender, EventArgs e)
        {
            if (allowHoverMenu)
            {
                // check to see if we should hide the quick menu (at the point it could still visible):
                Point cursorPosition = Control.MousePosition;
                Point clientPoint = _panel.PointToClient(cursorPosition);
                Rectangle bounds = _panel.ClientRectangle;
                if (!bounds.Contains(clientPoint))
                {
                    hideIconTipForNode();
                    _panel.Refresh();
                }
            }
        }

        private void hideIconTipForNode()
        {
            if (_infoLabel != null)
            {
                if (_infoLabel.Visible)
                {
                }
            }
        }

        private void startShowIconTipForNode()
        {
            if (_infoLabel == null)
            {
                // Built once and reused for the panel's lifetime; later calls only reposition it.
                _infoLabel = new PictureBox()
                {
                    Image = SkinningResourcesHolder.X51,
                    Width = SkinningResourcesHolder.X51.Width,
                    Height = SkinningResourcesHolder.X51.Height,
                    BackColor = Color.Transparent,
                    Cursor = Cursors.Hand,
                    Padding = new Padding(0),
                    Margin = new Padding(0)
                };
                _panel.Controls.Add(_infoLabel);
                // Anchors the menu below the icon. For a 200-wide panel with a 16-wide icon,
                // bounds.Right is 198, so X = 198 - 16 - 8 = 174. The Y value is the bounds'
                // Bottom.
                Action<object> showMenuAction = delegate
                {
                    Rectangle bounds = getNodeBounds(_panel);
                    Point menuClientBottomLeft = new Point(bounds.Right - (_infoLabel.Width) - (_infoLabel.Width / 2), bounds.Bottom);
                    this.OnNeedShowContextMenu(
                        new MainHeaderBoxPanelEnablerNeedShowContextMenuEventArgs(_panel, menuClientBottomLeft, _panel.PointToScreen(menuClientBottomLeft)));
                };
                _infoLabel.Click += (sender, e) => showMenuAction(null);
                // Swaps to the hover image while the cursor is over the icon and restores it on
                // leave.
                _infoLabel.MouseMove += (sender, e) => { _infoLabel.Image = SkinningResourcesHolder.X52; };
                _infoLabel.MouseLeave += (sender, e) =>
                {
                    _infoLabel.Image = SkinningResourcesHolder.X51;
                    // Leaving the icon straight out of the panel produces no panel MouseLeave, so
                    // the panel check is repeated here.
                    panel_MouseLeave(null, null);
                };
                _infoLabel.BringToFront();
                // Reports the icon size to the panel once, when the icon is first created.
                _panel.NotifyShowHoverIconVisible(_infoLabel.Size);
            }
            positionInfoLabel();
        }

        /// <summary>
        /// Also makes the icon visible. For example, with a 30-high client area the bounds are 34
        /// high, so a 16-high icon gets Top = (34 - 16) / 2 = 9. With a panel width of 200, Left =
        /// 200 - 16 - 9 + 2 = 177.
        /// </summary>
        private void positionInfoLabel()
        {
            Rectangle bounds = getNodeBounds(_panel);
            _infoLabel.Top = bounds.Top + ((bounds.Height - _infoLabel.Height) / 2);
            _infoLabel.Visible = true;
            _infoLabel.Left = _panel.Width - (_infoLabel.Width) - (_infoLabel.Top) + 2;
        }

        /// <summary>
        /// Shifts X two pixels left, so Right drops by 2 as well. Subtracting -4 makes the height 4
        /// pixels taller than the client area.
        /// </summary>
        private static Rectangle getNodeBounds(HeaderBoxPanel panel)
        {
            Rectangle nodeBounds = panel.ClientRectangle;
            nodeBounds.X += -2;
            nodeBounds.Height -= -4;
            return nodeBounds;
        }
    }
}
