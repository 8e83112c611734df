using DevExpress.XtraEditors;

namespace SolsaRel.Skinning.CustomPanel
{
    /// <summary>
    /// Panel in the dialog background colour and font.
    /// </summary>
    public class MyPanelControl : PanelControl
    {
        public MyPanelControl()
        {
            BackColor = SkinHelper.DialogBackgroundColor;
            Font = SkinHelper.DialogNormalControlFont;
        }
    }
}
