/*
 * Skinned editor-button painter for hyperlink edits. GetForeColor returns the base color
 * unchanged, so buttons paint as SkinEditorButtonPainter does.
 */
using System.Drawing;
using DevExpress.Skins;
using DevExpress.XtraEditors.Drawing;

namespace SolsaRel.Skinning.CustomHyperLinkEdit
{
    public class AutoWidthHyperLinkEditSkinEditorButtonPainter : SkinEditorButtonPainter
    {
        public AutoWidthHyperLinkEditSkinEditorButtonPainter(ISkinProvider provider) : base(provider)
        {
        }

        protected override Color GetForeColor(EditorButtonObjectInfoArgs e)
        {
            Color foreColor = base.GetForeColor(e);

            return foreColor;
        }
    }
}
