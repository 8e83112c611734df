using System.Drawing;

namespace SolsaRel.Specialized.TabArticle.TopSelection.BackendDimensions
{
    internal static class ImageInfos
    {
        public static readonly Image LayoutRahmen = TabArticleResourcesHolder.RahmenUnselektiert;
        public static readonly Image LayoutRahmenSelektiert = TabArticleResourcesHolder.RahmenSelektiert;
        public static readonly Image LayoutRahmenHover = TabArticleResourcesHolder.RahmenUnselektiertHover;
        public static readonly Image LayoutRahmenSelektiertHover = TabArticleResourcesHolder.RahmenSelektiertHover;

        public static readonly Image PlusNormal = TabArticleResourcesHolder.PlusNormal;
        public static readonly Image PlusHover = TabArticleResourcesHolder.PlusHover;

        public static readonly int LayoutRahmenWidth = LayoutRahmen.Width;
        public static readonly int LayoutRahmenHeight = LayoutRahmen.Height;

        /// <summary>
        /// The text area of a tab: the frame less 4 pixels on each side.
        /// </summary>
        public static readonly Size LayoutInhaltSize = new Size(LayoutRahmenWidth - 8, LayoutRahmenHeight - 8);

        public static readonly int PlusWidth = PlusNormal.Width;
        public static readonly int PlusHeight = PlusNormal.Height;
    }
}
