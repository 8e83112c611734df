/*
 * Attribute names for Open Graph title, description and image.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.OpenGraph
{
	public static class OpenGraphKnownAttributeNames
	{
		public const string OgTitle = "og_title";
		public const string OgDescription = "og_description";
		public const string OgImage = "og_image";
	}
}
