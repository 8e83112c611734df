/*
 * Skin element painter that shifts caption bounds by the owner's InternalCaptionOffset before the
 * base draws the caption; with no owner, captions keep the base position.
 */
using System.Drawing;
using DevExpress.Skins;
using DevExpress.Utils.Drawing;

namespace SolsaRel.Skinning.CustomButton.Normal
{
    public class MySkinElementPainter : SkinElementPainter
    {
        private readonly IMyButtonOffsetsProvider _owner;

        public MySkinElementPainter(IMyButtonOffsetsProvider owner)
        {
            _owner = owner;
        }

        public override void DrawCaption(ObjectInfoArgs e, string caption, Font font, Brush brush, Rectangle bounds, StringFormat format)
        {
            // Rectangle is a struct passed by value, so only this call's copy moves. For example,
            // an offset of (1,-1) moves bounds at (10,5) to (11,4).
            if (_owner != null) bounds.Offset(_owner.InternalCaptionOffset);
            base.DrawCaption(e, caption, font, brush, bounds, format);
        }
    }
}
