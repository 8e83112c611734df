/*
 * Exposes the frame images (plain, selected and hover variants) and the plus images from
 * HeaderArticleResourcesHolder, plus sizes derived from them. Every size is read from the
 * unselected frame or the normal plus image, not from the variant being drawn. The painters and
 * hit tests share these sizes, so a different resource size shifts drawing and hit areas together.
 */
using System.Drawing;
using System.Windows.Forms;

namespace SolsaRel.Specialized.HeaderArticle.TopSelection.BackendDimensions
{
    internal static class ImageInfos
    {
        public static readonly Image LayoutRahmen = HeaderArticleResourcesHolder.RahmenUnselektiert;
        public static readonly Image LayoutRahmenSelektiert = HeaderArticleResourcesHolder.RahmenSelektiert;

        public static readonly Image LayoutRahmenHover = HeaderArticleResourcesHolder.RahmenUnselektiertHover;
        public static readonly Image LayoutRahmenSelektiertHover = HeaderArticleResourcesHolder.RahmenSelektiertHover;

        public static readonly Image PlusNormal = HeaderArticleResourcesHolder.PlusNormal;
        public static readonly Image PlusHover = HeaderArticleResourcesHolder.PlusHover;

        /// <summary>
        /// Inset of the thumbnail inside the frame, 8 px on every side.
        /// </summary>
        public static readonly Padding LayoutInhaltPadding = new Padding(8, 8, 8, 8);
        /// <summary>
        /// Content area is the frame minus the padding on both axes: a 100×80 frame gives 84×64.
        /// </summary>
        public static readonly Size LayoutInhaltSize = new Size(HeaderArticleResourcesHolder.RahmenUnselektiert.Width - LayoutInhaltPadding.Horizontal, HeaderArticleResourcesHolder.RahmenUnselektiert.Height - LayoutInhaltPadding.Vertical);

        public static readonly int LayoutRahmenWidth = HeaderArticleResourcesHolder.RahmenUnselektiert.Width;
        public static readonly int LayoutRahmenHeight = HeaderArticleResourcesHolder.RahmenUnselektiert.Height;

        public static readonly int PlusWidth = HeaderArticleResourcesHolder.PlusNormal.Width;
        public static readonly int PlusHeight = HeaderArticleResourcesHolder.PlusNormal.Height;
    }
}
