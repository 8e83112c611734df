// Stand-in for DevExpress.XtraEditors.ViewInfo list box view infos: they create the item painter.
using DevExpress.XtraEditors.Drawing;

namespace DevExpress.XtraEditors.ViewInfo
{
    public class BaseListBoxViewInfo : BaseStyleControlViewInfo
    {
        private BaseListBoxItemPainter _itemPainter;

        public BaseListBoxViewInfo(BaseListBoxControl owner) : base(owner) { }
        public new BaseListBoxControl OwnerControl => (BaseListBoxControl)base.OwnerControl;
        protected bool IsSkinnedHighlightingEnabled => true;
        public BaseListBoxItemPainter ItemPainter => _itemPainter ?? (_itemPainter = CreateItemPainter());
        protected virtual BaseListBoxItemPainter CreateItemPainter() => new ListBoxItemPainter();

        public class ItemInfo
        {
            public ItemInfo(int index, object item, System.Drawing.Rectangle bounds) { Index = index; Item = item; Bounds = bounds; }
            public int Index { get; }
            public object Item { get; }
            public System.Drawing.Rectangle Bounds { get; }
        }

        public ItemInfo GetItemInfoByPoint(System.Drawing.Point pt)
        {
            var i = OwnerControl.IndexFromPoint(pt);
            return i < 0 || i >= OwnerControl.ItemCount ? null : new ItemInfo(i, OwnerControl.GetItem(i), OwnerControl.GetItemRectangle(i));
        }
    }

    public class CheckedListBoxViewInfo : BaseListBoxViewInfo
    {
        public CheckedListBoxViewInfo(CheckedListBoxControl owner) : base(owner) { }
        protected override BaseListBoxItemPainter CreateItemPainter() => new CheckedListBoxItemPainter();
    }
}
