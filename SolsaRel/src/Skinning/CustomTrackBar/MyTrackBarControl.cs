/*
 * A track bar that sets its view info font to the dialog control font once the control is created.
 */
using DevExpress.XtraEditors;
using System.Windows.Forms;
namespace SolsaRel.Skinning.CustomTrackBar
{
    public class MyTrackBarControl : TrackBarControl
    {
        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            this.ViewInfo.Appearance.Font = SkinHelper.DialogNormalControlFont;
        }
    }
}
