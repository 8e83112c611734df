/*
 * Holds the one alignment value that the flexbox select stores.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Specialized.FlexboxAlign
{
	public sealed class FlexboxAlignSelectModel
	{
		public string Alignment { get; set; }
	}
}
