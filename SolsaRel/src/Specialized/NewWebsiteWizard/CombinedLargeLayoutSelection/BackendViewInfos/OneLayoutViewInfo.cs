/*
 * Computes the bounds of one layout block. Columns step by frame width plus 22, and the height
 * spans the FontHeight + 8 band plus the layout frame. A null layout gives Rectangle.Empty.
 */
using System;
using System.Drawing;
using SolsaRel.Specialized.NewWebsiteWizard.CombinedLargeLayoutSelection.BackendDimensions;
using SolsaRel.Specialized.NewWebsiteWizard.CombinedLargeLayoutSelection.BackendInfos;


namespace SolsaRel.Specialized.NewWebsiteWizard.CombinedLargeLayoutSelection.BackendViewInfos
{
	internal static class OneLayoutViewInfo
	{
		#region CalcDrawRectangle

		public static Rectangle CalcDrawRectangle(BackendLayoutWrapper layout)
		{
			if (layout == null)
				return Rectangle.Empty;

			var x = layout.Index * (ImageInfos.LayoutRahmenWidth + 22);
			var y = 0;
			return new Rectangle(x, y, ImageInfos.LayoutRahmenWidth, ImageInfos.LayoutRahmenHeight + DimensionInfos.FontHeight + 8);
		}

		#endregion
	}
}
