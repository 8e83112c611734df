// Stand-in for DevExpress.XtraEditors.SplitContainerControl: two SplitGroupPanels and a draggable splitter; its view info holds the splitter (private field "splitter").
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors.Drawing;

namespace DevExpress.XtraEditors
{
    public class SplitGroupPanel : GroupControl
    {
        public SplitGroupPanel(SplitContainerControl owner) { Owner = owner; ShowCaption = false; }
        public SplitContainerControl Owner { get; }
    }

    public class SplitContainerControl : Control
    {
        private int _splitterPosition = 100;
        private bool _dragging;

        public SplitContainerControl()
        {
            Panel1 = new SplitGroupPanel(this);
            Panel2 = new SplitGroupPanel(this);
            Controls.Add(Panel1);
            Controls.Add(Panel2);
        }

        public event EventHandler SplitterPositionChanged;

        public SplitGroupPanel Panel1 { get; }
        public SplitGroupPanel Panel2 { get; }
        public bool Horizontal { get; set; } = true;
        public int SplitterSize { get; set; } = 5;
        public int SplitterPosition { get => _splitterPosition; set { _splitterPosition = Math.Max(0, value); PerformLayout(); SplitterPositionChanged?.Invoke(this, EventArgs.Empty); } }

        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);
            var r = ClientRectangle;
            if (Horizontal)
            {
                var p = Math.Min(_splitterPosition, Math.Max(0, r.Width - SplitterSize));
                Panel1.Bounds = new Rectangle(r.X, r.Y, p, r.Height);
                Panel2.Bounds = new Rectangle(r.X + p + SplitterSize, r.Y, Math.Max(0, r.Width - p - SplitterSize), r.Height);
            }
            else
            {
                var p = Math.Min(_splitterPosition, Math.Max(0, r.Height - SplitterSize));
                Panel1.Bounds = new Rectangle(r.X, r.Y, r.Width, p);
                Panel2.Bounds = new Rectangle(r.X, r.Y + p + SplitterSize, r.Width, Math.Max(0, r.Height - p - SplitterSize));
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            Cursor = Horizontal ? Cursors.VSplit : Cursors.HSplit;
            if (_dragging) SplitterPosition = Horizontal ? e.X : e.Y;
        }

        protected override void OnMouseDown(MouseEventArgs e) { base.OnMouseDown(e); _dragging = e.Button == MouseButtons.Left; }
        protected override void OnMouseUp(MouseEventArgs e) { base.OnMouseUp(e); _dragging = false; }
    }
}

namespace DevExpress.XtraEditors.Drawing
{
    public class SplitterInfoHelper
    {
        public SplitterInfoHelper(bool horizontal) { Horizontal = horizontal; }
        public bool Horizontal { get; }
        public int GetSize(Size size) => Horizontal ? size.Width : size.Height;
    }

    public class SplitContainerSplitter
    {
        public SplitContainerSplitter(SplitContainerControl container)
        {
            Container = container;
            Helper = new SplitterInfoHelper(container.Horizontal);
        }

        public SplitContainerControl Container { get; }
        protected ObjectPainter Painter { get; } = new ObjectPainter();
        protected ObjectInfoArgs Info { get; } = new ObjectInfoArgs();
        protected SplitterInfoHelper Helper { get; }
    }
}

namespace DevExpress.XtraEditors.ViewInfo
{
    public class SplitContainerViewInfo
    {
        private SplitContainerSplitter splitter;

        public SplitContainerViewInfo(SplitContainerControl container)
        {
            Container = container;
            splitter = new SplitContainerSplitter(container);
        }

        public SplitContainerControl Container { get; }
        public SplitContainerSplitter Splitter => splitter;
        protected GraphicsInfo GInfo => GraphicsInfo.Default;
        protected virtual int GetSplitterSize() => Container.SplitterSize;
    }
}
