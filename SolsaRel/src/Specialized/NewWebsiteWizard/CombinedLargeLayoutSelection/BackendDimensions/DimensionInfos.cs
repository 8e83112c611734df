using System.Drawing;
using SolsaRel.Skinning;

namespace SolsaRel.Specialized.NewWebsiteWizard.CombinedLargeLayoutSelection.BackendDimensions
{
    internal static class DimensionInfos
    {
        public static readonly Font Font = SkinHelper.DialogNormalControlFont;
        public static readonly Font FontBold = new Font(Font, FontStyle.Bold);
        public static readonly int FontHeight = Font.Height;
        public static readonly Color TextColor = SkinHelper.DialogElementTextColor;

        public static readonly int OneLayoutBlockWidth = ImageInfos.LayoutRahmenWidth;

        /// <summary>
        /// Title band, layout frame, 12 pixels gap and the row of variants.
        /// </summary>
        public static readonly int CoreGlobalInnerControlHeight =
            FontHeight + 8 + ImageInfos.LayoutRahmenHeight + 12 + ImageInfos.VariantenRahmenHeight;

        public const int ScrollbarHeight = 17;

        public static readonly int OuterControlTotalHeight = 6 + CoreGlobalInnerControlHeight + 6 + ScrollbarHeight;
    }
}
