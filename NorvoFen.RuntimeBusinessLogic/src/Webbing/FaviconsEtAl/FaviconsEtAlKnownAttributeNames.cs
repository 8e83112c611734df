/*
 * Prefix shared by favicon-related HTML fragment attribute names.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.FaviconsEtAl
{
	public static class FaviconsEtAlKnownAttributeNames
	{
		public const string HtmlFragmentPrefix = "favicons_";
	}
}
