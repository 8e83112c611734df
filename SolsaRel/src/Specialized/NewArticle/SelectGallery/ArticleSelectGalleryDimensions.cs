/*
 * Fonts and colors for painting the article selection gallery: background, separator lines, icon
 * tints, group captions, and item text and backgrounds for the normal, hovered, selected and
 * selected-hovered states. The control and its group painter read these values through
 * SkinHelper.ArticleSelectGalleryDimensions.
 */
using System.Drawing;

namespace SolsaRel.Specialized.NewArticle.SelectGallery {
    public sealed class ArticleSelectGalleryDimensions {
        public Font GroupFont { get; set; }
        public Font ItemFont { get; set; }
        public Color BackgroundColor { get; set; }
        public Color SeparatorLineColor { get; set; }
        public Color IconNormalColor { get; set; }
        public Color IconSelectedColor { get; set; }
        public Color GroupTextColor { get; set; }
        public Color ItemNormalTextColor { get; set; }
        public Color ItemNormalHoverTextColor { get; set; }
        public Color ItemSelectedTextColor { get; set; }
        public Color ItemSelectedHoverTextColor { get; set; }
        public Color ItemNormalBackgroundColor { get; set; }
        public Color ItemNormalHoverBackgroundColor { get; set; }
        public Color ItemSelectedBackgroundColor { get; set; }
        public Color ItemSelectedHoverBackgroundColor { get; set; }
    }
}
