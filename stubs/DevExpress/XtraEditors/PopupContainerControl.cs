// Stand-in for DevExpress.XtraEditors.PopupContainerControl: the panel whose contents a popup container editor shows.
namespace DevExpress.XtraEditors
{
    public class PopupContainerControl : PanelControl
    {
        public PopupContainerControl() { Visible = false; }
    }
}
