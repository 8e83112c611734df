/*
 * Draws group captions for the article gallery: an optional filled background, a separator line
 * above every group except the first, and the caption text, pushed down below that line.
 */
using System.Drawing;
using DevExpress.Utils.Drawing;
using DevExpress.XtraBars.Ribbon.Drawing;
using DevExpress.XtraBars.Ribbon.ViewInfo;
using SolsaRel.Skinning;

namespace SolsaRel.Specialized.NewArticle.SelectGallery {
    public class MyArticleSelectGalleryControlItemGroupPainter : GalleryControlItemGroupPainter {
        /// <summary>
        /// Pixel offsets: the line starts 31 in from the left edge, ends 30 in from the right, and
        /// sits 36 below the caption top; text for later groups moves down by 38.
        /// </summary>
        internal const int LineIndentX = 32;
        internal const int LineIndentY = 36;
        internal const int GroupTextIndexY = 38;

        public override void DrawCaption(GraphicsCache cache, GalleryItemGroupViewInfo viewInfo) {
            if (viewInfo.PaintAppearance.GroupCaption.BackColor != Color.Empty) {
                cache.FillRectangle(cache.GetSolidBrush(viewInfo.PaintAppearance.GroupCaption.BackColor),
                    viewInfo.CaptionBounds);
            }

            // Precondition: every group's Tag must be a boxed int display index, as AddArticles
            // sets. Example: for a group with index 1 and content height 60, the text is drawn
            // from top plus 38 with a height of 22.
            int index = (int)viewInfo.Group.Tag;

            if (index > 0) {
                cache.Graphics.DrawLine(SkinHelper.GetUntranslatedPen(SkinHelper.ArticleSelectGalleryDimensions.SeparatorLineColor), viewInfo.CaptionBounds.Left + (LineIndentX - 1), viewInfo.CaptionBounds.Top + LineIndentY, 
                    viewInfo.CaptionBounds.Right - (LineIndentX - 2), viewInfo.CaptionBounds.Top + LineIndentY);
            }

            var bounds = viewInfo.CaptionContentBounds;

            if (index > 0) {
                bounds.Offset(0, GroupTextIndexY);
                bounds.Height -= GroupTextIndexY;
            }

            viewInfo.PaintAppearance.GroupCaption.DrawString(cache, viewInfo.Group.Caption, bounds);
        }
    }
}
