using System.Windows.Forms;
using DevExpress.Utils.Layout;

namespace SolsaRel.Skinning.CustomForm
{
    /// <summary>
    /// Row/column layout of a dialog's main content: dialog background and the content padding.
    /// </summary>
    public class MyFormMainContentTablePanel : TablePanel
    {
        public MyFormMainContentTablePanel()
        {
            BackColor = SkinHelper.DialogBackgroundColor;
            Padding = new Padding(12);
            UseSkinIndents = false;
        }
    }
}
