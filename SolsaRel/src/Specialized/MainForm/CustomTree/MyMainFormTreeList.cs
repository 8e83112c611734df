/*
 * Gives the main form tree a custom painter outside design mode; the painter's paint helper draws
 * node images and expand/collapse glyphs tinted to match the row state. When AllowGlyphSkinning is
 * on, a selected row's glyphs take the selected-row foreground color and other rows take a normal
 * color. If that tint equals the background, a dialog text color from the tree's look and feel is
 * used instead so the glyph stays visible. The file also defines the event arguments that
 * MainPageTreeEnabler passes to NeedShowContextMenu.
 */
using System.ComponentModel;
using System;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Painter;
using DevExpress.Utils.Drawing;
using DevExpress.LookAndFeel;
using DevExpress.Skins;
using SolsaRel.General;
using SolsaRel.Skinning;
using SolsaRel.Skinning.CustomTreeList.Normal;
using System.Drawing;
using System.Drawing.Imaging;

namespace SolsaRel.Specialized.MainForm.CustomTree
{
    public class MyMainFormTreeList :
         Skinning.CustomTreeList.Normal.MyTreeList
    {
        public MyMainFormTreeList()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Adding itself to the container ties this tree's disposal to that container.
        /// </summary>
        public MyMainFormTreeList(IContainer container)
        {
            container.Add(this);
            InitializeComponent();
        }
        /// <summary>
        /// Design mode keeps the stock painter; only running forms use the tinting helper.
        /// </summary>
        protected override TreeListPainter CreatePainter()
        {
            if (DesignModeHelper.IsDesignMode)
                return base.CreatePainter();
            return new MyMainFormTreeListPainter();
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #region Component Designer generated code

        private System.ComponentModel.IContainer components;

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }

        #endregion
    }
    /// <summary>
    /// Immutable carrier: the tree, the hovered node, and the menu anchor point in both client and
    /// screen coordinates.
    /// </summary>
    public class MainPageTreeEnablerNeedShowContextMenuEventArgs : EventArgs
    {
        readonly Skinning.CustomTreeList.Normal.MyTreeList _treeList;
        readonly DevExpress.XtraTreeList.Nodes.TreeListNode _node;
        readonly Point _contextMenuClientLocation;
        readonly Point _contextMenuScreenLocation;

        public MainPageTreeEnablerNeedShowContextMenuEventArgs(
            Skinning.CustomTreeList.Normal.MyTreeList treeList,
            DevExpress.XtraTreeList.Nodes.TreeListNode node,
            Point contextMenuClientLocation,
            Point contextMenuScreenLocation)
        {
            _treeList = treeList;
            _node = node;
            _contextMenuClientLocation = contextMenuClientLocation;
            _contextMenuScreenLocation = contextMenuScreenLocation;
        }

        public Skinning.CustomTreeList.Normal.MyTreeList TreeList { get { return _treeList; } }
        public DevExpress.XtraTreeList.Nodes.TreeListNode Node { get { return _node; } }
        public Point ContextMenuClientLocation { get { return _contextMenuClientLocation; } }
        public Point ContextMenuScreenLocation { get { return _contextMenuScreenLocation; } }
    }
    public class MyMainFormTreeListPainter : TreeListPainter
    {
        public override ITreeListPaintHelper CreatePaintHelper()
        {
            return new MyMainFormTreeListPaintHelper();
        }
        internal PaintLink PaintLink
        {
            get
            {
                // Fetches the base painter's "PaintLink" property by name through
                // ReflectionHelpers.
                return ReflectionHelpers.GetProperty<PaintLink>(this, "PaintLink");
            }
        }
    }
    public class MyMainFormTreeListPaintHelper : TreeListPaintHelper
    {
        protected override void DrawNodeImageCore(
            CustomDrawNodeImagesEventArgs e,
            Rectangle bounds,
            Point location,
            object imageList,
            int imageIndex)
        {
            // Custom drawing applies only when the node and its tree are present; otherwise the
            // base drawing runs.
            var tree = (e.Node == null) || (e.Node.TreeList == null) ? null : (MyTreeList)e.Node.TreeList;
            if (tree != null)
            {
                // The background fill is controlled by the args' "FillBackground" property, read
                // by name.
                if (ReflectionHelpers.GetProperty<bool>(e, "FillBackground"))
                    e.Appearance.FillRectangle(e.Cache, bounds);

                // When the image index is not in the list, only the background fill, if any, is
                // drawn.
                if (ImageCollection.IsImageListImageExists(imageList, imageIndex))
                {
                    ImageAttributes attr = null;
                    // With glyph skinning off, attr stays null and the image is drawn in its own
                    // colors.
                    if (e.Node != null && e.Node.TreeList != null && e.Node.TreeList.OptionsView.AllowGlyphSkinning)
                    {
                        Color clr =
                             (tree.IsSelectedNode(e.Node)) ?
                            (e.Node.TreeList.ViewInfo.PaintAppearance.SelectedRow.ForeColor)
                            :
                            SkinHelper.IconNormalColor;

                        // Example: if the selected foreground equals the cell background, a glyph
                        // tinted with it would be invisible, so the look-and-feel dialog text
                        // color replaces it.
                        if (clr == e.Appearance.BackColor)
                        {
                            clr = DevExpress.LookAndFeel.LookAndFeelHelper.GetSystemColor(
                                ReflectionHelpers.GetProperty<DevExpress.LookAndFeel.UserLookAndFeel>(
                                e.Node.TreeList, "ElementsLookAndFeel"), SkinHelper.DialogElementTextColor);
                        }

                        attr = ImageColorizer.GetColoredAttributes(
                            clr);
                    }
                    
                    ImageCollection.DrawImageListImage(e.Cache, imageList, imageIndex,
                        new Rectangle(location, ImageCollection.GetImageListSize(imageList)), attr);
                }
            }
            else
                base.DrawNodeImageCore(e, bounds, location, imageList, imageIndex);
        }
        /// <summary>
        /// Draws the plus/minus skin image itself so that it can be tinted; image 1 is drawn for an
        /// open node and image 0 for a closed one.
        /// </summary>
        public override void DrawOpenCloseButton(CustomDrawNodeButtonEventArgs e)
        {
            var tree = (e.Node == null) || (e.Node.TreeList == null) ? null : (MyTreeList)e.Node.TreeList;
            if (tree != null)
            {
                var provider = ReflectionHelpers.GetProperty<ISkinProvider>(e.Painter, "provider");
                SkinElement element = GridSkins.GetSkin(provider)[GridSkins.SkinPlusMinus];
                OpenCloseButtonInfoArgs info = (OpenCloseButtonInfoArgs)e.ObjectArgs;

                SkinElementInfo ei = new SkinElementInfo(element, e.Bounds);
                ei.State = e.ObjectArgs.State;
                ei.ImageIndex = info.Opened ? 1 : 0;
                ei.BackAppearance = info.BackAppearance;
                ei.Cache = info.Cache;

                var elementInfo = ei;
                ImageAttributes attr = null;
                if (e.Node != null && e.Node.TreeList != null && e.Node.TreeList.OptionsView.AllowGlyphSkinning)
                {
                    // Unlike node images, unselected buttons use the row foreground color rather
                    // than SkinHelper.IconNormalColor.
                    Color clr =
                        (tree.IsSelectedNode(e.Node)) ?
                        (e.Node.TreeList.ViewInfo.PaintAppearance.SelectedRow.ForeColor)
                        :
                        (e.Node.TreeList.ViewInfo.PaintAppearance.Row.ForeColor);

                    if (clr == e.Appearance.BackColor)
                    {
                        clr = DevExpress.LookAndFeel.LookAndFeelHelper.GetSystemColor(
                            ReflectionHelpers.GetProperty<DevExpress.LookAndFeel.UserLookAndFeel>(
                            e.Node.TreeList, "ElementsLookAndFeel"), SkinHelper.DialogElementTextColor);
                    }

                    attr = ImageColorizer.GetColoredAttributes(
                        clr);
                }

                // Frame 0's bounds give both the source rectangle and the destination size.
                // Example: a 9x9 frame, e.Bounds at (20,5) and element offset (2,3) draw into
                // (22,8,9,9).
                Rectangle ib = elementInfo.Element.Image.GetImageBounds(0);
                Rectangle r = new Rectangle(
                   e.Bounds.Location,
                   ib.Size);
                r.Offset(elementInfo.Element.Offset.Offset);
                Image img = elementInfo.Element.Image.GetImages().Images[elementInfo.ImageIndex];

                e.Cache.Paint.DrawImage(
                    e.Graphics,
                    img,
                    new Rectangle(r.Left, r.Top, r.Width, r.Height),
                    ib,
                    attr);
            }
            else
                base.DrawOpenCloseButton(e);
        }
    }
}
