/*
 * A skinned group painter that only passes its constructor arguments to SkinGroupObjectPainter.
 * One overload also takes the name of the skin element used to draw the panel.
 */
using DevExpress.Accessibility;
using DevExpress.LookAndFeel;
using System.Drawing.Drawing2D;
using SolsaRel;
using DevExpress.Utils.Drawing;
using DevExpress.Skins;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace SolsaRel.Skinning.CustomPanel.PanelWithBorder
{
    public class MyControlSkinPainter : DevExpress.Utils.Drawing.SkinGroupObjectPainter
    {
        public MyControlSkinPainter(IPanelControlOwner owner, ISkinProvider provider, string groupPanelSkinElementName)
            : base(owner, provider, groupPanelSkinElementName)
        {
        }

        public MyControlSkinPainter(IPanelControlOwner owner, ISkinProvider provider)
            : base(owner, provider)
        {
        }
    }
}
