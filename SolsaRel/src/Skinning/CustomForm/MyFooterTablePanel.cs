using System.Windows.Forms;
using DevExpress.Utils.Layout;

namespace SolsaRel.Skinning.CustomForm
{
    /// <summary>
    /// Row/column layout of a dialog's footer: header-area background and the footer padding.
    /// </summary>
    public class MyFooterTablePanel : TablePanel
    {
        public MyFooterTablePanel()
        {
            BackColor = SkinHelper.HeaderAreaBackgroundColor;
            Padding = new Padding(12, 8, 7, 8);
            UseSkinIndents = false;
        }
    }
}
