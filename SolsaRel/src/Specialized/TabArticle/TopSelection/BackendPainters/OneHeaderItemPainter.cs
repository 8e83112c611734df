using System.Drawing;
using System.Windows.Forms;
using SolsaRel.Skinning;
using SolsaRel.Specialized.TabArticle.TopSelection.BackendDimensions;
using SolsaRel.Specialized.TabArticle.TopSelection.BackendInfos;
using SolsaRel.Specialized.TabArticle.TopSelection.BackendViewInfos;

namespace SolsaRel.Specialized.TabArticle.TopSelection.BackendPainters
{
    /// <summary>
    /// Paints one tab: its frame for the selected and hover state, and its title (or the empty
    /// text when it has none) centred inside.
    /// </summary>
    internal static class OneHeaderItemPainter
    {
        public static void Paint(Graphics graphics, BackendTabItemWrapper info, int startX, string emptyText)
        {
            var selected = info.State.HasFlag(ItemState.Selected);
            var hover = info.State.HasFlag(ItemState.Hover);
            var frame = selected
                ? (hover ? ImageInfos.LayoutRahmenSelektiertHover : ImageInfos.LayoutRahmenSelektiert)
                : (hover ? ImageInfos.LayoutRahmenHover : ImageInfos.LayoutRahmen);

            var rect = new Rectangle(startX, 0, ImageInfos.LayoutRahmenWidth, ImageInfos.LayoutRahmenHeight);
            graphics.DrawImage(frame, rect);

            var text = string.IsNullOrEmpty(info.UnderlyingInfo.Text) ? emptyText : info.UnderlyingInfo.Text;
            TextRenderer.DrawText(graphics, text, SkinHelper.DialogNormalControlFont, rect, SkinHelper.DialogElementTextColor,
                TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
        }
    }
}
