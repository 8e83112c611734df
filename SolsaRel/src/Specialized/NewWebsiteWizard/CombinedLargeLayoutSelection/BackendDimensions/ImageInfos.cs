using System.Drawing;
using System.Windows.Forms;
using SolsaRel.Skinning;

namespace SolsaRel.Specialized.NewWebsiteWizard.CombinedLargeLayoutSelection.BackendDimensions
{
    internal static class ImageInfos
    {
        public static readonly Image LayoutRahmen = SkinningResources.newwebsite_layout_rahmen;
        public static readonly Image LayoutRahmenHover = SkinningResources.newwebsite_layout_rahmen_hover;
        public static readonly Image LayoutRahmenSelektiert = SkinningResources.newwebsite_layout_rahmen_selektiert;
        public static readonly Image LayoutRahmenSelektiertHover = SkinningResources.newwebsite_layout_rahmen_selektiert_hover;

        public static readonly Image VariantenRahmen = SkinningResourcesHolder.X06;
        public static readonly Image VariantenRahmenSelektiert = SkinningResourcesHolder.X07;
        public static readonly Image VariantenRahmenHover = SkinningResourcesHolder.X08;
        public static readonly Image VariantenRahmenSelektiertHover = SkinningResourcesHolder.X09;

        public static readonly int LayoutRahmenWidth = LayoutRahmen.Width;
        public static readonly int LayoutRahmenHeight = LayoutRahmen.Height;
        public static readonly int VariantenRahmenWidth = VariantenRahmen.Width;
        public static readonly int VariantenRahmenHeight = VariantenRahmen.Height;

        public static readonly Padding LayoutInhaltPadding = new Padding(4, 4, 4, 4);
        public static readonly Size LayoutInhaltSize = new Size(LayoutRahmenWidth - LayoutInhaltPadding.Horizontal, LayoutRahmenHeight - LayoutInhaltPadding.Vertical);
        public static readonly Padding VariantenInhaltPadding = new Padding(2, 2, 2, 2);
    }
}
