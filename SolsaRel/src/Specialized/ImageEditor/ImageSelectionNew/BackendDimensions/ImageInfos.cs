/*
 * Takes the frame and plus images from HeaderArticleResourcesHolder when the class is first used
 * and derives sizes from them. The content area is the unselected frame size minus an 8-pixel
 * padding on every side. All frame variants are copied using the unselected frame's width and
 * height as the source rectangle, and both plus images use the normal plus image's size.
 */
using SolsaRel.Specialized.HeaderArticle;
using System.Drawing;
using System.Windows.Forms;

namespace SolsaRel.Specialized.ImageEditor.ImageSelectionNew.BackendDimensions
{
    internal static class ImageInfos
    {
        // inhalt padding muss ich bei skin aktuell bei bilddimensionen beachten!!
        // ist an alle wichtigen stellen schon eingefügt!!
        public static readonly Padding LayoutInhaltPadding = new Padding(8, 8, 8, 8); // bei skin-änderungen 'Padding' anpassen!!

        // the images
        public static readonly Image LayoutRahmen = HeaderArticleResourcesHolder.RahmenUnselektiert;
        public static readonly Image LayoutRahmenSelektiert = HeaderArticleResourcesHolder.RahmenSelektiert;
        public static readonly Image LayoutRahmenHover = HeaderArticleResourcesHolder.RahmenUnselektiertHover;
        public static readonly Image LayoutRahmenSelektiertHover = HeaderArticleResourcesHolder.RahmenSelektiertHover;
        public static readonly Image PlusNormal = HeaderArticleResourcesHolder.PlusNormal;
        public static readonly Image PlusHover = HeaderArticleResourcesHolder.PlusHover;

        /// <summary>
        /// Example: a 100 x 80 frame minus 8 + 8 on each axis gives an 84 x 64 area, into which the
        /// thumbnail is stretched.
        /// </summary>
        public static readonly Size LayoutInhaltSize = new Size(
            HeaderArticleResourcesHolder.RahmenUnselektiert.Width - LayoutInhaltPadding.Horizontal,
            HeaderArticleResourcesHolder.RahmenUnselektiert.Height - LayoutInhaltPadding.Vertical);

        /// <summary>
        /// Read by DimensionInfos as the block size, so every block stride in the hit tests follows
        /// this width.
        /// </summary>
        public static readonly int LayoutRahmenWidth = HeaderArticleResourcesHolder.RahmenUnselektiert.Width;
        public static readonly int LayoutRahmenHeight = HeaderArticleResourcesHolder.RahmenUnselektiert.Height;

        /// <summary>
        /// Both plus images are positioned and copied with these sizes.
        /// </summary>
        public static readonly int PlusWidth = HeaderArticleResourcesHolder.PlusNormal.Width;
        public static readonly int PlusHeight = HeaderArticleResourcesHolder.PlusNormal.Height;
    }
}
