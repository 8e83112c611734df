/*
 * Turns a MyTreeList into the main page tree: it applies fixed colors and view options, paints the
 * background of selected and hovered rows, tracks which row is under the mouse, and shows a small
 * PictureBox button at the right end of that row which raises NeedShowContextMenu when clicked.
 * Attach must be called before any of this works, because every handler reads _treeView.
 * _hoverNode is the shared state: painting, the button's position and the button's image all read
 * it. Expand and collapse save the scrollbar width before the change and compare it afterwards, so
 * the hovered row is found again when the scrollbar appears or disappears.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraTreeList.ViewInfo;
using SolsaRel.General;
using SolsaRel.Skinning;
using SolsaRel.Skinning.CustomTreeList.Normal;
namespace SolsaRel.Specialized.MainForm.CustomTree
{
    public sealed class MainPageTreeEnabler
    {

        /// <summary>
        /// When false, the button is never created or shown, but hover tracking and row painting
        /// still run.
        /// </summary>
        private bool _allowHoverMenu = true;
        /// <summary>
        /// Null until the first expand or collapse starts; after that it holds the width captured
        /// in BeforeExpand or BeforeCollapse.
        /// </summary>
        private int? _beforeScrollbar;
        /// <summary>
        /// Returns 0 when the vertical scrollbar is hidden or the tree's "scrollInfo" field comes
        /// back null; otherwise it returns SystemInformation.VerticalScrollBarWidth.
        /// </summary>
        private int scrollbarWidth
        {
            get
            {
                var scrollInfo = ReflectionHelpers.GetField<DevExpress.XtraTreeList.Scrolling.ScrollInfo>(_treeView, "scrollInfo");
                bool vScrollVisible = (scrollInfo != null) && scrollInfo.VScrollVisible;
                if (!vScrollVisible)
                    return 0;
                return SystemInformation.VerticalScrollBarWidth;
            }
        }

        /// <summary>
        /// The row currently under the mouse pointer; it is null when the pointer is over no row or
        /// after MouseLeave.
        /// </summary>
        TreeListNode _hoverNode = null;
        /// <summary>
        /// Created on the first hover over a node, then reused and only moved or hidden after that.
        /// </summary>
        PictureBox _infoLabel = null;
        Skinning.CustomTreeList.Normal.MyTreeList _treeView = null;

        /// <summary>
        /// Call this once per tree. A second call subscribes every handler again, so each event
        /// would be handled twice.
        /// </summary>
        public void Attach(Skinning.CustomTreeList.Normal.MyTreeList treeView, bool allowHoverMenu = true)
        {
            _allowHoverMenu = allowHoverMenu;
            _treeView = treeView;
            attachForColorize();
            attachForHoverMenu();

            _treeView.CustomDrawNodeCell += treeView_CustomDrawNodeCell;
            _treeView.CustomDrawNodeImages += treeView_CustomDrawNodeImages;
            _treeView.CustomDrawNodeIndent += treeView_CustomDrawNodeIndent;
            _treeView.NodeCellStyle += treeView_NodeCellStyle;
        }

        void attachForHoverMenu()
        {
            _treeView.MouseMove += treeView_MouseMove;
            _treeView.MouseLeave += treeView_MouseLeave;
            _treeView.BeforeExpand += treeView_BeforeExpand;
            _treeView.AfterExpand += treeView_AfterExpand;
            _treeView.BeforeCollapse += treeView_BeforeCollapse;
            _treeView.AfterCollapse += treeView_AfterCollapse;
            _treeView.SelectionChanged += treeView_SelectionChanged;
            _treeView.FocusedNodeChanged += treeView_FocusedNodeChanged;
        }

        void treeView_FocusedNodeChanged(object sender, FocusedNodeChangedEventArgs e)
        {
            handleMouseOverOrNotInfoLabel();
        }

        void treeView_SelectionChanged(object sender, EventArgs e)
        {
            handleMouseOverOrNotInfoLabel();
        }

        /// <summary>
        /// Repaints rows and moves the button only when the hit-tested node changes. The old row is
        /// refreshed to lose its hover background and the new row to gain it.
        /// </summary>
        void treeView_MouseMove(object sender, MouseEventArgs e)
        {
            var h = _treeView.ViewInfo.GetHitTest(e.Location);
            if (_hoverNode != h.Node)
            {
                _treeView.RefreshNode(_hoverNode);
                _hoverNode = h.Node;
                _treeView.RefreshNode(_hoverNode);
                startShowIconTipForNode(_hoverNode);
            }

            // Any hit other than a cell hides the button, even when the node under the pointer has
            // not changed.
            if (h.HitInfoType != HitInfoType.Cell)
            {
                hideIconTipForNode();
            }
        }
        /// <summary>
        /// Saves the scrollbar width before rows are added or removed, so AfterExpand can tell
        /// whether the scrollbar toggled.
        /// </summary>
        void treeView_BeforeExpand(object sender, NodeEventArgs e)
        {
            _beforeScrollbar = scrollbarWidth;
        }
        void treeView_BeforeCollapse(object sender, NodeEventArgs e)
        {
            // Collapse uses the same capture; the arguments are not read, so nulls are passed.
            treeView_BeforeExpand(null, null);
        }
        /// <summary>
        /// If the width changed, for example from 0 to the system width because the expanded list
        /// now overflows, the row under the current mouse position is hit-tested again. The button
        /// is then placed again, since its Left depends on scrollbarWidth.
        /// </summary>
        void treeView_AfterExpand(object sender, NodeEventArgs e)
        {
            var h = _treeView.ViewInfo.GetHitTest(_treeView.PointToClient(Control.MousePosition));
            if (_beforeScrollbar != null)
                if (_beforeScrollbar != scrollbarWidth)
                {
                    _treeView.RefreshNode(_hoverNode);
                    _hoverNode = h.Node;
                    _treeView.RefreshNode(_hoverNode);
                    startShowIconTipForNode(_hoverNode);
                }
            // Runs in every case because expanding can also change the selection that the button
            // image depends on.
            handleMouseOverOrNotInfoLabel();
        }
        void treeView_AfterCollapse(object sender, NodeEventArgs e)
        {
            treeView_AfterExpand(null, null);
        }
        /// <summary>
        /// _hoverNode is cleared before the refresh so that IsHoverNode returns false during the
        /// repaint and the row goes back to its plain background.
        /// </summary>
        void treeView_MouseLeave(object sender, EventArgs e)
        {
            hideIconTipForNode();
            var tmpNode = _hoverNode;
            _hoverNode = null;
            _treeView.RefreshNode(tmpNode);
        }
        void hideIconTipForNode()
        {
            if (_allowHoverMenu)
                if (_infoLabel != null)
                    if (_infoLabel.Visible)
                        _infoLabel.Visible = false;
        }
        /// <summary>
        /// A null node leaves the button exactly as it was; only hideIconTipForNode hides it.
        /// </summary>
        void startShowIconTipForNode(TreeListNode node)
        {
            if (!_allowHoverMenu)
                return;

            if (node != null)
            {
                if (_infoLabel == null)
                {
                    _infoLabel = new PictureBox()
                    {
                        Image = Skinning.SkinningResourcesHolder.X45,
                        Width = Skinning.SkinningResourcesHolder.X45.Width,
                        Height = Skinning.SkinningResourcesHolder.X45.Height,
                        BackColor = Skinning.SkinHelper.MainFormTreeListHoverItemBackgroundColor,
                        Cursor = Cursors.Hand,
                        Padding = new Padding(0),
                        Margin = new Padding(0),
                    };
                    // Because the button is a child of the tree, its Left and Top are in the
                    // tree's client coordinates.
                    _treeView.Controls.Add(_infoLabel);
                    // Reads _hoverNode when the click happens, not the node that was hovered when
                    // the button was created, and selects that node before raising the event.
                    Action<object> showMenuFromPictureBox = (param) =>
                        {
                            Rectangle r = getNodeBounds(_treeView, _hoverNode);
                            _treeView.SelectedNode = _hoverNode;
                            // Example: row Right 300, Bottom 48, button width 16 gives the point
                            // (300-16-8, 48) = (276, 48), just under the row.
                            Point pBelow = new Point(r.Right - _infoLabel.Width - _infoLabel.Width / 2, r.Bottom);
                            OnNeedShowContextMenu(new MainPageTreeEnablerNeedShowContextMenuEventArgs(
                                _treeView, _hoverNode,
                                pBelow,
                                _treeView.PointToScreen(pBelow)));
                        };
                    _infoLabel.Click += (sender, e) => { showMenuFromPictureBox(null); };
                    _infoLabel.MouseMove += (sender, e) => { handleMouseOverOrNotInfoLabel(); };
                    // Leaving the button also clears the hover through the tree's MouseLeave
                    // handler; the tree's next MouseMove finds the node again and shows the
                    // button.
                    _infoLabel.MouseLeave += (sender, e) => { handleMouseOverOrNotInfoLabel(); treeView_MouseLeave(null, null); };
                    _infoLabel.BringToFront();
                }

                _infoLabel.Visible = true;

                // Example: tree width 250, button width 16, no scrollbar gives Left = 250-16-0-11
                // = 223.
                _infoLabel.Left = _treeView.Width - _infoLabel.Width - scrollbarWidth - 11;
                var r2 = getNodeBounds(_treeView, node);
                // Centers the button in the row: row Top 24, Height 24, button height 16 gives Top
                // 28.
                _infoLabel.Top = r2.Top + (r2.Height - _infoLabel.Height) / 2;

                handleMouseOverOrNotInfoLabel();
            }
        }

        /// <summary>
        /// Picks one of four images from two flags, pointer over the button and hovered node equal
        /// to the selected node: over and selected gives X46, over only gives X47, selected only
        /// gives X48, neither gives X45.
        /// </summary>
        void handleMouseOverOrNotInfoLabel()
        {
            if (_allowHoverMenu)
                if (_infoLabel != null)
                    if (_infoLabel.Visible)
                    {
                        // Tests a 1x1 rectangle at the cursor, converted to the button's client
                        // coordinates, against the button's client area.
                        bool mouseOverLabel = _infoLabel.ClientRectangle.IntersectsWith(
                            new Rectangle(_infoLabel.PointToClient(Control.MousePosition),
                             new Size(1, 1)));
                        if (mouseOverLabel)
                        {
                            bool isFocusedNode = _hoverNode == _treeView.GetSelectedNodeIntelli();
                            _infoLabel.Image = isFocusedNode ? Skinning.SkinningResourcesHolder.X46 : Skinning.SkinningResourcesHolder.X47;
                        }
                        else
                        {
                            bool isFocusedNode = _hoverNode == _treeView.GetSelectedNodeIntelli();
                            _infoLabel.Image = isFocusedNode ? Skinning.SkinningResourcesHolder.X48 : Skinning.SkinningResourcesHolder.X45;
                        }
                    }
        }

        public event EventHandler<MainPageTreeEnablerNeedShowContextMenuEventArgs> NeedShowContextMenu;
        void OnNeedShowContextMenu(MainPageTreeEnablerNeedShowContextMenuEventArgs args)
        {
            // Copying the delegate to a local keeps the null check and the call on the same
            // delegate, even if a handler unsubscribes in between.
            var handler = NeedShowContextMenu;
            if (handler != null)
                handler(this, args);
        }
        /// <summary>
        /// RowsInfo has entries only for rows that are currently laid out; any other node yields
        /// Rectangle.Empty.
        /// </summary>
        static Rectangle getNodeBounds(TreeList tree, TreeListNode node)
        {
            var info = tree.ViewInfo.RowsInfo[node];
            if (info != null)
                return info.Bounds;
            return Rectangle.Empty;
        }

        /// <summary>
        /// Only selection changes the text color; a hovered row keeps the normal foreground.
        /// </summary>
        void treeView_NodeCellStyle(object sender, GetCustomNodeCellStyleEventArgs e)
        {
            e.Appearance.ForeColor =
                this.IsSelectedNode(e.Node) ?
                Skinning.SkinHelper.MainFormTreeListSelectedItemForegroundColor :
                Skinning.SkinHelper.MainFormTreeListNormalForegroundColor;
        }
        void treeView_CustomDrawNodeCell(object sender, CustomDrawNodeCellEventArgs e)
        {
            drawBackground(e.Node, e);
        }
        /// <summary>
        /// Handled stops the default indent drawing, so only the fill, if any, shows there; the
        /// cell and image handlers leave Handled unset, so the default drawing still runs on top of
        /// the fill.
        /// </summary>
        void treeView_CustomDrawNodeIndent(object sender, CustomDrawNodeIndentEventArgs e)
        {
            drawBackground(e.Node, e);
            e.Handled = true;
        }
        void treeView_CustomDrawNodeImages(object sender, CustomDrawNodeImagesEventArgs e)
        {
            drawBackground(e.Node, e);
        }
        /// <summary>
        /// Uses the normal color pair for plain, empty and hidden-selection rows and the selected
        /// pair for the focused and selected states. The Use flags are set so the appearances take
        /// effect. It also enables glyph skinning, which MyMainFormTreeListPaintHelper checks
        /// before tinting icons.
        /// </summary>
        public static void SetTreeColors(DevExpress.XtraTreeList.TreeList treeView)
        {
            treeView.Appearance.HideSelectionRow.ForeColor = Skinning.SkinHelper.MainFormTreeListNormalForegroundColor;
            treeView.Appearance.HideSelectionRow.BackColor = Skinning.SkinHelper.MainFormTreeListNormalBackgroundColor;
            treeView.Appearance.HideSelectionRow.Options.UseForeColor = true;
            treeView.Appearance.HideSelectionRow.Options.UseBackColor = true;

            treeView.Appearance.Empty.ForeColor = Skinning.SkinHelper.MainFormTreeListNormalForegroundColor;
            treeView.Appearance.Empty.BackColor = Skinning.SkinHelper.MainFormTreeListNormalBackgroundColor;
            treeView.Appearance.Empty.Options.UseForeColor = true;
            treeView.Appearance.Empty.Options.UseBackColor = true;

            treeView.Appearance.Row.ForeColor = Skinning.SkinHelper.MainFormTreeListNormalForegroundColor;
            treeView.Appearance.Row.BackColor = Skinning.SkinHelper.MainFormTreeListNormalBackgroundColor;
            treeView.Appearance.Row.Options.UseForeColor = true;
            treeView.Appearance.Row.Options.UseBackColor = true;

            treeView.Appearance.FocusedCell.ForeColor = Skinning.SkinHelper.MainFormTreeListSelectedItemForegroundColor;
            treeView.Appearance.FocusedCell.BackColor = Skinning.SkinHelper.MainFormTreeListSelectedItemBackgroundColor;
            treeView.Appearance.FocusedCell.Options.UseForeColor = true;
            treeView.Appearance.FocusedCell.Options.UseBackColor = true;

            treeView.Appearance.FocusedRow.ForeColor = Skinning.SkinHelper.MainFormTreeListSelectedItemForegroundColor;
            treeView.Appearance.FocusedRow.BackColor = Skinning.SkinHelper.MainFormTreeListSelectedItemBackgroundColor;
            treeView.Appearance.FocusedRow.Options.UseForeColor = true;
            treeView.Appearance.FocusedRow.Options.UseBackColor = true;

            treeView.Appearance.SelectedRow.ForeColor = Skinning.SkinHelper.MainFormTreeListSelectedItemForegroundColor;
            treeView.Appearance.SelectedRow.BackColor = Skinning.SkinHelper.MainFormTreeListSelectedItemBackgroundColor;
            treeView.Appearance.SelectedRow.Options.UseForeColor = true;
            treeView.Appearance.SelectedRow.Options.UseBackColor = true;

            treeView.RowHeight = 24;
            treeView.OptionsView.AllowGlyphSkinning = true;

            treeView.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            treeView.OptionsBehavior.ImmediateEditor = false;
            treeView.OptionsBehavior.Editable = false;
            treeView.OptionsView.ShowColumns = false;
            treeView.OptionsView.FocusRectStyle = DrawFocusRectStyle.None;
            treeView.OptionsView.ShowHorzLines = false;
            treeView.OptionsView.ShowIndicator = false;
            treeView.OptionsView.ShowVertLines = false;
        }
        /// <summary>
        /// Puts back the default border that SetTreeColors removes, so it must be called after
        /// SetTreeColors.
        /// </summary>
        public static void EnableBorder(DevExpress.XtraTreeList.TreeList treeView)
        {
            treeView.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Default;
        }

        void attachForColorize()
        {
            SetTreeColors(_treeView);
        }

        /// <summary>
        /// Selection takes priority over hover. Color.Empty means nothing is filled, so the tree's
        /// own background stays; otherwise the whole e.Bounds is filled.
        /// </summary>
        void drawBackground(TreeListNode node, CustomDrawEventArgs e)
        {
            Color clr =
                this.IsSelectedNode(node) ? Skinning.SkinHelper.MainFormTreeListSelectedItemBackgroundColor :
                (this.IsHoverNode(node)) ? Skinning.SkinHelper.MainFormTreeListHoverItemBackgroundColor :
                Color.Empty;
            if (clr != Color.Empty)
            {
                RowInfo ni = _treeView.ViewInfo.RowsInfo[node];
                if (ni != null)
                {
                    Rectangle r = Rectangle.Intersect(ni.Bounds, e.Bounds);
                    r.Offset(-ni.Bounds.X, -ni.Bounds.Y);
                    using (var sb = new SolidBrush(clr))
                        e.Graphics.FillRectangle(sb, e.Bounds);
                }
            }
        }
        /// <summary>
        /// A null node never counts as hovered, even when _hoverNode is also null.
        /// </summary>
        internal bool IsHoverNode(TreeListNode node)
        {
            return (node != null) && (_hoverNode != null) && (_hoverNode == node);
        }
        internal bool IsSelectedNode(TreeListNode node)
        {
            return _treeView.IsSelectedNode(node);
        }
    }
}
