using DevExpress.XtraGrid.Views.Grid;

namespace SolsaRel.Skinning.CustomGrid
{
    /// <summary>
    /// Grid view in the dialog font and colours.
    /// </summary>
    public class MyGridView : GridView
    {
        public MyGridView()
        {
            Appearance.Row.Font = SkinHelper.DialogNormalControlFont;
            Appearance.Row.ForeColor = SkinHelper.DialogElementTextColor;
        }
    }
}
