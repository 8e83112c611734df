// Stand-in for DevExpress.XtraTreeList drawing: view info, painter, paint helper and the custom-draw event args (the WinForms TreeView draws the nodes).
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Skins;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraTreeList;

namespace DevExpress.XtraTreeList.ViewInfo
{
    public class TreeListViewInfo
    {
        public TreeListViewInfo(TreeList treeList) { TreeList = treeList; }
        public TreeList TreeList { get; }
        public TreeListAppearanceCollection PaintAppearance => TreeList.Appearance;
        public RowsInfoCollection RowsInfo => new RowsInfoCollection(TreeList);
        public TreeListHitInfo GetHitTest(Point pt) => TreeList.CalcHitInfo(pt);
    }

    public class RowInfo
    {
        public RowInfo(TreeListNode node, Rectangle bounds) { Node = node; Bounds = bounds; }
        public TreeListNode Node { get; }
        public Rectangle Bounds { get; }
    }

    public class RowsInfoCollection
    {
        private readonly TreeList _tree;
        public RowsInfoCollection(TreeList tree) { _tree = tree; }
        public RowInfo this[TreeListNode node] { get { var b = _tree.GetNodeBounds(node); return b.IsEmpty ? null : new RowInfo(node, b); } }
    }
}

namespace DevExpress.XtraTreeList
{
    public class CustomDrawEventArgs : EventArgs
    {
        public CustomDrawEventArgs(GraphicsCache cache, Rectangle bounds, AppearanceObject appearance) { Cache = cache; Bounds = bounds; Appearance = appearance; }
        public GraphicsCache Cache { get; }
        public Graphics Graphics => Cache.Graphics;
        public Rectangle Bounds { get; }
        public AppearanceObject Appearance { get; }
        public bool Handled { get; set; }
    }

    public class CustomDrawObjectEventArgs : CustomDrawEventArgs
    {
        public CustomDrawObjectEventArgs(GraphicsCache cache, ObjectPainter painter, ObjectInfoArgs args, AppearanceObject appearance) : base(cache, args.Bounds, appearance) { Painter = painter; ObjectArgs = args; }
        public ObjectPainter Painter { get; }
        public ObjectInfoArgs ObjectArgs { get; }
    }

    public class CustomDrawNodeCellEventArgs : CustomDrawEventArgs
    {
        public CustomDrawNodeCellEventArgs(GraphicsCache cache, Rectangle bounds, AppearanceObject appearance, TreeListNode node, TreeListColumn column) : base(cache, bounds, appearance) { Node = node; Column = column; }
        public TreeListNode Node { get; }
        public TreeListColumn Column { get; }
        public string CellText { get; set; }
    }

    public class CustomDrawNodeImagesEventArgs : CustomDrawEventArgs
    {
        public CustomDrawNodeImagesEventArgs(GraphicsCache cache, Rectangle bounds, AppearanceObject appearance, TreeListNode node) : base(cache, bounds, appearance) { Node = node; }
        public TreeListNode Node { get; }
        public int SelectImageIndex { get; set; } = -1;
        public int StateImageIndex { get; set; } = -1;
        internal bool FillBackground { get; set; } = true;
    }

    public class CustomDrawNodeIndentEventArgs : CustomDrawEventArgs
    {
        public CustomDrawNodeIndentEventArgs(GraphicsCache cache, Rectangle bounds, AppearanceObject appearance, TreeListNode node) : base(cache, bounds, appearance) { Node = node; }
        public TreeListNode Node { get; }
    }

    public class CustomDrawNodeButtonEventArgs : CustomDrawObjectEventArgs
    {
        public CustomDrawNodeButtonEventArgs(GraphicsCache cache, ObjectPainter painter, ObjectInfoArgs args, AppearanceObject appearance, TreeListNode node) : base(cache, painter, args, appearance) { Node = node; }
        public TreeListNode Node { get; }
        public bool Expanded => Node?.Expanded ?? false;
    }

    public class GetCustomNodeCellStyleEventArgs : EventArgs
    {
        public GetCustomNodeCellStyleEventArgs(TreeListNode node, TreeListColumn column, AppearanceObject appearance) { Node = node; Column = column; Appearance = appearance; }
        public TreeListNode Node { get; }
        public TreeListColumn Column { get; }
        public AppearanceObject Appearance { get; }
    }

    public delegate void CustomDrawNodeCellEventHandler(object sender, CustomDrawNodeCellEventArgs e);
    public delegate void CustomDrawNodeImagesEventHandler(object sender, CustomDrawNodeImagesEventArgs e);
    public delegate void CustomDrawNodeIndentEventHandler(object sender, CustomDrawNodeIndentEventArgs e);
    public delegate void GetCustomNodeCellStyleEventHandler(object sender, GetCustomNodeCellStyleEventArgs e);
}

namespace DevExpress.XtraTreeList.Painter
{
    public class OpenCloseButtonInfoArgs : ObjectInfoArgs
    {
        public bool Opened { get; set; }
    }

    public interface ITreeListPaintHelper
    {
        void DrawOpenCloseButton(CustomDrawNodeButtonEventArgs e);
    }

    public class TreeListPaintHelper : ITreeListPaintHelper
    {
        public virtual void DrawOpenCloseButton(CustomDrawNodeButtonEventArgs e)
        {
            var r = e.Bounds;
            var pen = e.Cache.GetPen(SystemColors.ControlDarkDark);
            e.Graphics.DrawRectangle(pen, r.X, r.Y, r.Width - 1, r.Height - 1);
            var cy = r.Y + r.Height / 2;
            e.Graphics.DrawLine(pen, r.X + 2, cy, r.Right - 3, cy);
            if (!e.Expanded) e.Graphics.DrawLine(pen, r.X + r.Width / 2, r.Y + 2, r.X + r.Width / 2, r.Bottom - 3);
        }

        protected virtual void DrawNodeImageCore(CustomDrawNodeImagesEventArgs e, Rectangle bounds, Point location, object imageList, int imageIndex)
        {
            if (ImageCollection.IsImageListImageExists(imageList, imageIndex))
                ImageCollection.DrawImageListImage(e.Cache, imageList, imageIndex, new Rectangle(location, ImageCollection.GetImageListSize(imageList)), null);
        }
    }

    public class PaintLink
    {
        public PaintLink(TreeListPainter painter) { Painter = painter; }
        public TreeListPainter Painter { get; }
    }

    public class TreeListPainter
    {
        private ITreeListPaintHelper _helper;
        private PaintLink _paintLink;
        protected internal PaintLink PaintLink => _paintLink ?? (_paintLink = new PaintLink(this));
        public ITreeListPaintHelper PaintHelper => _helper ?? (_helper = CreatePaintHelper());
        public virtual ITreeListPaintHelper CreatePaintHelper() => new TreeListPaintHelper();
    }
}
