// Stand-in for DevExpress.XtraEditors.ViewInfo list box view infos: they create the item painter.
using DevExpress.XtraEditors.Drawing;

namespace DevExpress.XtraEditors.ViewInfo
{
    public class BaseListBoxViewInfo : BaseStyleControlViewInfo
    {
        private BaseListBoxItemPainter _itemPainter;

        public BaseListBoxViewInfo(BaseListBoxControl owner) : base(owner) { }
        public new BaseListBoxControl OwnerControl => (BaseListBoxControl)base.OwnerControl;
        public BaseListBoxItemPainter ItemPainter => _itemPainter ?? (_itemPainter = CreateItemPainter());
        protected virtual BaseListBoxItemPainter CreateItemPainter() => new ListBoxItemPainter();
    }

    public class CheckedListBoxViewInfo : BaseListBoxViewInfo
    {
        public CheckedListBoxViewInfo(CheckedListBoxControl owner) : base(owner) { }
        protected override BaseListBoxItemPainter CreateItemPainter() => new CheckedListBoxItemPainter();
    }
}
