using DevExpress.Skins;
using DevExpress.Utils.Drawing;

namespace SolsaRel.Skinning.CustomSplitContainer
{
    /// <summary>
    /// Border painter of the main window's split panels: the panels draw no border.
    /// </summary>
    public class MyMainFormSplitSkinGroupEmptyBorderPainter : EmptyBorderPainter
    {
        public MyMainFormSplitSkinGroupEmptyBorderPainter(ISkinProvider provider, string groupPanelSkinElementName)
        {
        }
    }
}
