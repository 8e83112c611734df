/*
 * A panel control with zero default margin that sets its view info font after base creation.
 * Outside design mode, it paints through MyControlSkinPainter using the ZetaGroupPanel skin
 * element.
 */
using System.Windows.Forms;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.ViewInfo;

namespace SolsaRel.Skinning.CustomPanel.PanelWithBorder
{
    public class MyPanelWithBorderControl : PanelControl
    {
        protected override Padding DefaultMargin
        {
            get
            {
                return new Padding(0, 0, 0, 0);
            }
        }

        protected override void OnCreateControl()
        {
            base.OnCreateControl();

            base.ViewInfo.Appearance.Font = SkinHelper.DialogNormalControlFont;
        }

        protected override ObjectPainter CreatePainter()
        {
            if (DesignModeHelper.IsDesignMode)
                return base.CreatePainter();

            return new MyControlSkinPainter(this, LookAndFeel, "ZetaGroupPanel");
        }
    }
}
