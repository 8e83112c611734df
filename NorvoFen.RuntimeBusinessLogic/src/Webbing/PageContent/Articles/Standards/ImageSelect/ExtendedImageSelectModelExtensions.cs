/*
 * Normalizes an image select model in place by running its ImageObjectID through TrimIntelligent;
 * a null model is skipped.
 */
using NorvoFen.RuntimeBase.Sys;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Standards.ImageSelect;

public static class ExtendedImageSelectModelExtensions
{
	public static void TrimAll(this ImageSelectModel model)
	{
		if (model != null)
		{
			model.ImageObjectID = model.ImageObjectID.TrimIntelligent();
		}
	}
}
