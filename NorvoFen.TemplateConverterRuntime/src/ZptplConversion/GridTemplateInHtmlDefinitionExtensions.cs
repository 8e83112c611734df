/*
 * Named accessors over a definition's Parameters dictionary, each reading one fixed key through
 * the indexer. A key that the HTML block did not supply throws KeyNotFoundException instead of
 * returning null.
 */
namespace NorvoFen.TemplateConverterRuntime.TemplateConversion.ZptplConversion
{
	internal static class GridTemplateInHtmlDefinitionExtensions {
		/// <summary>
		/// Keys must match the &lt;zp:param&gt; name attribute exactly, because the dictionary uses
		/// the default ordinal comparer. For example, "Item-Template" would not be found.
		/// </summary>
		public static string GetItemTemplateName(this GridTemplateInHtmlDefinition def) {
			return def.Parameters["item-template"];
		}
		public static string GetItemTemplateInactiveName(this GridTemplateInHtmlDefinition def) {
			return def.Parameters["item-template-inactive"];
		}
		public static string GetItemTemplateActiveName(this GridTemplateInHtmlDefinition def) {
			return def.Parameters["item-template-active"];
		}
		public static string GetItemTemplateOpenName(this GridTemplateInHtmlDefinition def) {
			return def.Parameters["item-template-open"];
		}
		public static string GetItemTemplateNoSubItemsName(this GridTemplateInHtmlDefinition def) {
			return def.Parameters["item-template-no-subitems"];
		}
		public static string GetMenuLevel(this GridTemplateInHtmlDefinition def) {
			return def.Parameters["menu-level"];
		}
		public static string GetMenuNumber(this GridTemplateInHtmlDefinition def) {
			return def.Parameters["menu-number"];
		}
	}
}
