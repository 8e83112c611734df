// Stand-in for DevExpress.XtraEditors.ViewInfo.LabelControlViewInfo: the label's text box and its object painter (private field "labelPainter").
using System.Drawing;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors.Drawing;

namespace DevExpress.XtraEditors.ViewInfo
{
    public class LabelControlViewInfo : BaseStyleControlViewInfo
    {
        private LabelControlObjectPainter labelPainter;

        public LabelControlViewInfo(BaseStyleControl owner) : base(owner) { }

        public LabelControlObjectPainter LabelPainter { get { if (labelPainter == null) UpdatePainters(); return labelPainter; } }
        public Rectangle TextRect { get; protected set; }

        protected override void UpdatePainters()
        {
            base.UpdatePainters();
            labelPainter = new LabelControlSkinObjectPainter(LookAndFeel.ActiveLookAndFeel);
        }

        public override void CalcViewInfo(Rectangle bounds)
        {
            Bounds = bounds;
            ClientRect = bounds;
            var p = OwnerControl.Padding;
            ContentRect = new Rectangle(bounds.X + p.Left, bounds.Y + p.Top, bounds.Width - p.Horizontal, bounds.Height - p.Vertical);
            TextRect = ContentRect;
        }

        protected override BorderPainter GetBorderPainterCore() => new EmptyBorderPainter();
    }
}
