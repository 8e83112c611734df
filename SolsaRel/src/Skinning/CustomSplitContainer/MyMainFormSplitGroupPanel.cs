/*
 * Split-container panels for the main window. Outside the designer they paint through
 * MainFormSplitContainerGroupPanelPainter, with a skin element chosen by which side the panel is
 * on. MyMainFormSplitSkinGroupObjectPainter only forwards its constructor to that painter.
 */
using DevExpress.Utils.Drawing;
using DevExpress.Skins;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Drawing;
using System.Windows.Forms;
namespace SolsaRel.Skinning.CustomSplitContainer
{
    public class MyMainFormSplitGroupPanel : DevExpress.XtraEditors.SplitGroupPanel
    {
        public MyMainFormSplitGroupPanel(SplitContainerControl owner)
            : base(owner)
        {
        }


        protected override ObjectPainter CreatePainter()
        {

            if (DesignModeHelper.IsDesignMode)
            {
                return base.CreatePainter();
            }

            // The first panel, or a panel with no owner, gets the Panel1 element name and any
            // other panel gets the Panel2 name, so the two sides can be skinned differently.
            var painter1 = new MainFormSplitContainerGroupPanelPainter(this,
                    this.LookAndFeel.ActiveLookAndFeel,
                    (this.Owner == null || this.Owner.Panel1 == this) ? "RalvenorMainWindowGroupPanel1" : "RalvenorMainWindowGroupPanel2");


            return painter1;
        }
    }







    public class MyMainFormSplitSkinGroupObjectPainter : MainFormSplitContainerGroupPanelPainter
    {

        public MyMainFormSplitSkinGroupObjectPainter(IPanelControlOwner owner, DevExpress.Skins.ISkinProvider provider, string groupPanelSkinElementName)
            : base(owner, provider, groupPanelSkinElementName)
        {
        }
    }
}
