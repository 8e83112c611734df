/*
 * Maps a point to the layout block or variant swatch under it, using the same grid the
 * CalcDrawRectangle helpers lay out. Blocks sit side by side with a stride of block width plus 22.
 * Each block has a band of FontHeight + 8 above its layout frame and a row of variant swatches 12
 * pixels below that frame. A HitTestResult carries at most one of Layout or Variant.
 */
using System.Drawing;
using SolsaRel.Specialized.NewWebsiteWizard.CombinedLargeLayoutSelection.BackendDimensions;
using SolsaRel.Specialized.NewWebsiteWizard.CombinedLargeLayoutSelection.BackendInfos;


namespace SolsaRel.Specialized.NewWebsiteWizard.CombinedLargeLayoutSelection.BackendViewInfos
{
	internal class HitTestResult
	{
		#region Constructor

		public HitTestResult()
		{
			Layout = null;
			Variant = null;
		}

		#endregion

		#region Static members

		/// <summary>
		/// Shared result with both properties null, for callers that need a no-hit value; HitTest
		/// itself always returns a fresh instance.
		/// </summary>
		public static readonly HitTestResult Empty = new HitTestResult();

		#endregion

		#region Public members

		public BackendLayoutWrapper Layout{ get; set; }

		public BackendVariantWrapper Variant { get; set; }

		#endregion
	}

	internal static class OneCombinedItemViewInfo
	{
		#region HitTest

		public static HitTestResult HitTest(Point location, BackendLayoutWrapper[] infos)
		{
			var retval = new HitTestResult();

			// erst mal vs horiz
			var horiz = DimensionInfos.OneLayoutBlockWidth + 22;
			// Integer division picks the block column and the remainder gives the offset inside
			// it. For example, with a block width of 200 the stride is 222, so X = 450 gives
			// column 2 and offset 6, which lies inside the block.
			var bigIndex = location.X / horiz;
			if (bigIndex >= 0 && bigIndex < infos.Length)
			{
				var restX = location.X % horiz;

				// Offsets at or beyond the block width fall into the 22-pixel gap and hit nothing.
				if (restX < DimensionInfos.OneLayoutBlockWidth)
				{
					var y = DimensionInfos.FontHeight + 8;

					// mit Vertikal rechnen
					// Im Layout?
					if (location.Y >=  y && location.Y <= y + ImageInfos.LayoutRahmenHeight)
					{
						retval.Layout = infos[bigIndex];
					}
					// In Variant?
					else if (location.Y >= y + ImageInfos.LayoutRahmenHeight + 12 && location.Y <= y + ImageInfos.LayoutRahmenHeight + 12 + ImageInfos.VariantenRahmenHeight)
					{
						var info = infos[bigIndex];
						var variant = doVariantHitTest(restX, info.Variants);
						if (variant != null)
						{
							// Only the Variant is reported; its layout stays reachable through the
							// variant's Parent.
							retval.Layout = null; // Mehr über das Unter-Item ist wichtiger, da es den Kontext mit angibt (also das Layout)
							retval.Variant = variant;
						}
					}
				}
		}

		// Kein Item
		return retval;
		}

		#endregion

		#region Private helpers

		/// <summary>
		/// posX is relative to the block's left edge, so swatches are counted from there with a
		/// stride of swatch width plus one. An offset on the one-pixel separator, or past the last
		/// swatch, returns null.
		/// </summary>
		private static BackendVariantWrapper doVariantHitTest(int posX,BackendVariantWrapper[] variants)
		{
			// horizontal prüfen.

			var gesamt = ImageInfos.VariantenRahmenWidth + 1 /*Trennstrich1px*/;

			var index = posX / gesamt;
			if (index >= 0 && index < variants.Length)
			{
				var rest = posX % gesamt;
				if (rest < ImageInfos.VariantenRahmenWidth)
					return variants[index];
			}

			return null;

				}

		#endregion
	}
}
