// Stand-in for DevExpress.XtraEditors.ViewInfo list box view infos (private field "viewInfo" lives on the control's base).
namespace DevExpress.XtraEditors.ViewInfo
{
    public class BaseListBoxViewInfo : BaseStyleControlViewInfo
    {
        public BaseListBoxViewInfo(BaseListBoxControl owner) : base(owner) { }
        public new BaseListBoxControl OwnerControl => (BaseListBoxControl)base.OwnerControl;
    }

    public class CheckedListBoxViewInfo : BaseListBoxViewInfo
    {
        public CheckedListBoxViewInfo(CheckedListBoxControl owner) : base(owner) { }
    }
}
