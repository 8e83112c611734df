/*
 * Zoom track bar whose view info font is set to SkinHelper.DialogNormalControlFont after the base
 * creation step.
 */
using DevExpress.XtraEditors;

namespace SolsaRel.Skinning.CustomTrackBar
{
    public class MyZoomTrackBarControl : ZoomTrackBarControl
    {
        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            ViewInfo.Appearance.Font = SkinHelper.DialogNormalControlFont;
        }
    }
}
