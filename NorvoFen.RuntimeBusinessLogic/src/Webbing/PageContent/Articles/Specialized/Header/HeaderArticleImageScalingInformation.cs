/*
 * Holds the vertical crop alignment for header slider images: one global value, defaulting to
 * Center, plus overrides keyed by image index, which the extension method resolves for a single
 * index.
 */
using System.Collections.Generic;
using Ralvenor.VoyagerLibrary.Common;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Specialized.Header
{
	public sealed class HeaderArticleImageScalingInformation
	{
		public HeaderScaleModel HeaderScaleModel { get; } = new HeaderScaleModel();
	}

	public sealed class HeaderScaleModel
	{
		public HeaderCropRectAlignment GlobalVerticalAlignment { get; set; } = HeaderCropRectAlignment.Center;

		/// <summary>
		/// Keys are 1-based image indexes; the property has no setter, so callers fill this
		/// dictionary in place rather than replacing it.
		/// </summary>
		public Dictionary<int, HeaderCropRectAlignment> PerImageVerticalAlignment { get; } = new Dictionary<int, HeaderCropRectAlignment>();
	}
	
	internal static class HeaderScaleModelExtensions
	{
		/// <summary>
		/// A per-image entry wins; otherwise the global alignment applies.
		/// </summary>
		public static HeaderCropRectAlignment GetVerticalAlignmentForIndex(this HeaderScaleModel model, int index)
		{
			HeaderCropRectAlignment result;
			if (model.PerImageVerticalAlignment != null && model.PerImageVerticalAlignment.TryGetValue(index, out result))
			{
				return result;
			}
			return model.GlobalVerticalAlignment;
		}
	}
}
