// Stand-in for DevExpress.XtraEditors.Drawing list box painting: item args, item painters and the list box painters.
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors.ViewInfo;

namespace DevExpress.XtraEditors.Drawing
{
    public class ListBoxItemObjectInfoArgs : ObjectInfoArgs
    {
        public ListBoxItemObjectInfoArgs(BaseListBoxViewInfo viewInfo, GraphicsCache cache, Rectangle bounds, object item, int index, DrawItemState itemState, AppearanceObject appearance)
            : base(cache, bounds, ObjectState.Normal)
        {
            ViewInfo = viewInfo; Item = item; Index = index; ItemState = itemState; PaintAppearance = appearance;
            if ((itemState & DrawItemState.Selected) != 0) State |= ObjectState.Selected;
            if ((itemState & DrawItemState.HotLight) != 0) State |= ObjectState.Hot;
            if ((itemState & DrawItemState.Disabled) != 0) State |= ObjectState.Disabled;
        }

        public BaseListBoxViewInfo ViewInfo { get; }
        public object Item { get; }
        public int Index { get; }
        public DrawItemState ItemState { get; set; }
        public AppearanceObject PaintAppearance { get; }
        public string Text { get; set; }
        public Rectangle TextRect { get; set; }
    }

    public class BaseListBoxItemPainter : ObjectPainter
    {
        public override void DrawObject(ObjectInfoArgs e)
        {
            var ee = (ListBoxItemObjectInfoArgs)e;
            DrawItemBar(ee);
            DrawItemText(ee);
            if ((ee.ItemState & DrawItemState.Focus) != 0) ControlPaint.DrawFocusRectangle(e.Cache.Graphics, e.Bounds);
        }

        protected virtual void DrawItemBar(ListBoxItemObjectInfoArgs e) => DrawItemBarCore(e);

        protected void DrawItemBarCore(ListBoxItemObjectInfoArgs e)
        {
            var selected = (e.ItemState & DrawItemState.Selected) != 0;
            var back = selected ? SystemColors.Highlight : (e.PaintAppearance.BackColor.IsEmpty ? SystemColors.Window : e.PaintAppearance.BackColor);
            e.Cache.FillRectangle(back, e.Bounds);
        }

        protected virtual void DrawItemText(ListBoxItemObjectInfoArgs e)
        {
            var selected = (e.ItemState & DrawItemState.Selected) != 0;
            var r = e.TextRect.IsEmpty ? Rectangle.Inflate(e.Bounds, -2, 0) : e.TextRect;
            var fore = selected ? SystemColors.HighlightText : e.PaintAppearance.GetForeColor();
            e.Cache.DrawString(e.Text ?? e.Item?.ToString(), e.PaintAppearance.GetFont(), e.Cache.GetSolidBrush(fore), r, e.PaintAppearance.GetStringFormat());
        }
    }

    public class ListBoxItemPainter : BaseListBoxItemPainter { }

    public class ListBoxSkinItemPainter : ListBoxItemPainter { }

    public class CheckedListBoxItemPainter : ListBoxItemPainter
    {
        protected override void DrawItemText(ListBoxItemObjectInfoArgs e)
        {
            var item = e.Item as CheckedListBoxItem;
            var box = new Rectangle(e.Bounds.X + 2, e.Bounds.Y + (e.Bounds.Height - 13) / 2, 13, 13);
            var state = item?.CheckState == CheckState.Checked ? CheckBoxState.CheckedNormal
                : item?.CheckState == CheckState.Indeterminate ? CheckBoxState.MixedNormal : CheckBoxState.UncheckedNormal;
            CheckBoxRenderer.DrawCheckBox(e.Cache.Graphics, box.Location, state);
            e.TextRect = new Rectangle(box.Right + 4, e.Bounds.Y, e.Bounds.Right - box.Right - 4, e.Bounds.Height);
            base.DrawItemText(e);
        }
    }

    public class BaseListBoxPainter : BaseControlPainter { }

    public class PainterCheckedListBox : BaseListBoxPainter { }
}
