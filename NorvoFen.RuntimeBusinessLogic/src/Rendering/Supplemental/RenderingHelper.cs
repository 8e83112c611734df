/*
 * Rendering helpers: a cached maximum depth read from persisted settings, and an anchor builder
 * for articles.
 */
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Tools.Storage;
using NorvoFen.RuntimeBase.Model;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Supplemental;

public static class RenderingHelper
{
	private static int? _maxDepth;
	private const int defaultMaxDepth = 5000;

	public static int MaxDepth
	{
		get
		{
			// Restored once from the persisted value rendering.maxDepth, defaulting to 5000, and
			// cached for the process lifetime.
			_maxDepth ??= ConvertHelper.ToInt32(PersistanceHelper.RestoreValue("rendering.maxDepth", defaultMaxDepth));
			return _maxDepth.GetValueOrDefault(defaultMaxDepth);
		}
	}

	public static string MakeAnchor(this WebArticle article)
	{
		if (!article.IsNullOrEmpty()) { return $"#a{article.ID}"; }
		return null;
	}
}
