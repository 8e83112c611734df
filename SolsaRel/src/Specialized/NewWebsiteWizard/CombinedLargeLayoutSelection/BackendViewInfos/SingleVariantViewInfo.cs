/*
 * Computes where a variant swatch sits. Its x is the parent layout's column x plus the variant's
 * index times swatch width plus one. Its y lies below the FontHeight + 8 band, the layout frame
 * and a 12-pixel gap. A null variant yields Rectangle.Empty.
 */
using System.Drawing;
using SolsaRel.Skinning;
using SolsaRel.Specialized.NewWebsiteWizard.CombinedLargeLayoutSelection.BackendDimensions;
using SolsaRel.Specialized.NewWebsiteWizard.CombinedLargeLayoutSelection.BackendInfos;


namespace SolsaRel.Specialized.NewWebsiteWizard.CombinedLargeLayoutSelection.BackendViewInfos
{
	internal static class SingleVariantViewInfo
	{
		#region CalcDrawRectangle

		public static Rectangle CalcDrawRectangle(BackendVariantWrapper variant)
		{
			if (variant == null)
				return Rectangle.Empty;

			var x = variant.Parent.Index * (ImageInfos.LayoutRahmenWidth + 22);
			var y = DimensionInfos.FontHeight + 8 + ImageInfos.LayoutRahmenHeight + 12;

			var x2 = variant.Index * (ImageInfos.VariantenRahmenWidth + 1);

			return new Rectangle(x + x2, y, ImageInfos.VariantenRahmenWidth, ImageInfos.VariantenRahmenHeight);
		}

		#endregion
	}
}
