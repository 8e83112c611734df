/*
 * A list box painter whose DrawBorder override only forwards to the base, so borders are drawn
 * exactly as BaseListBoxPainter draws them.
 */
using System.Drawing.Drawing2D;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.ViewInfo;
using SolsaRel.Skinning.CustomTextEdit.BorderSkinning;

namespace SolsaRel.Skinning.CustomListBox.Normal
{
    public class MyListBoxPainter : DevExpress.XtraEditors.Drawing.BaseListBoxPainter
    {
        protected override void DrawBorder(ControlGraphicsInfoArgs info)
        {
            base.DrawBorder(info);
        }
    }
}
