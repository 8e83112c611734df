/*
 * Converts grid, HTML grid, item and text template type enums to and from fixed strings. Each pair
 * maps one enum value to one string. Every parse lowercases its input first, so parsing ignores
 * case while the written strings keep their own casing.
 */
using NorvoFen.RuntimeBusinessLogic.Code.Template.Entities;

namespace NorvoFen.RuntimeBusinessLogic.Code.Template
{
	public static class TemplateHelper
	{
		#region HtmlGridDefinition

		/// <summary>
		/// Writes lowercase names. WebArticleOverview becomes "data" here, not "overview", and any
		/// unlisted value, Unknown included, gives an empty string.
		/// </summary>
		public static string GetStringByHtmlGridDefinitionGridType(HtmlGridDefinition.GridType type)
		{
			switch (type)
			{
				case (HtmlGridDefinition.GridType.Area):
					return "area";

				case (HtmlGridDefinition.GridType.Menu):
					return "menu";

				case (HtmlGridDefinition.GridType.TopMenuItem):
					return "topmenu_item";

				case (HtmlGridDefinition.GridType.XMenu):
					return "xmenu";

				case (HtmlGridDefinition.GridType.Toc):
					return "toc";

				case (HtmlGridDefinition.GridType.Path):
					return "path";

				case (HtmlGridDefinition.GridType.WebArticleOverview):
					return "data";

				case (HtmlGridDefinition.GridType.Database):
					return "database";

				default:
					return string.Empty;
			}
		}

		public static HtmlGridDefinition.GridType GetHtmlGridDefinitionGridTypeByString(string str)
		{
			// str must not be null. Example: "TOPMENU_ITEM" lowercases to "topmenu_item" and
			// yields TopMenuItem; an empty or unrecognised string yields Unknown, so Unknown
			// round-trips through an empty string.
			switch (str.ToLowerInvariant())
			{
				case ("area"):
					return HtmlGridDefinition.GridType.Area;

				case ("menu"):
					return HtmlGridDefinition.GridType.Menu;

				case ("topmenu_item"):
					return HtmlGridDefinition.GridType.TopMenuItem;

				case ("xmenu"):
					return HtmlGridDefinition.GridType.XMenu;

				case ("toc"):
					return HtmlGridDefinition.GridType.Toc;

				case ("path"):
					return HtmlGridDefinition.GridType.Path;

				case ("data"):
					return HtmlGridDefinition.GridType.WebArticleOverview;

				case ("database"):
					return HtmlGridDefinition.GridType.Database;

				default:
					return HtmlGridDefinition.GridType.Unknown;
			}
		}

		#endregion


		#region GridTemplate

		/// <summary>
		/// Writes capitalised names, with WebArticleOverview stored as "Overview"; unlisted values
		/// give an empty string.
		/// </summary>
		public static string GetStringByGridTemplateType(GridTemplate.GridTemplateType type)
		{
			switch (type)
			{
				case (GridTemplate.GridTemplateType.Area):
					return "Area";

				case (GridTemplate.GridTemplateType.Navigation):
					return "Navigation";

				case (GridTemplate.GridTemplateType.WebArticleOverview):
					return "Overview";

				case (GridTemplate.GridTemplateType.Toc):
					return "Toc";

				case (GridTemplate.GridTemplateType.Database):
					return "Database";

				case (GridTemplate.GridTemplateType.Form):
					return "Form";

				default:
					return string.Empty;
			}
		}

		public static GridTemplate.GridTemplateType GetGridTemplateTypeByString(string str)
		{
			// Parsing is case-insensitive, so both "Area" written by GetStringByGridTemplateType
			// and "area" give Area; anything else, empty included, gives Unknown.
			switch (str.ToLowerInvariant())
			{
				case ("area"):
					return GridTemplate.GridTemplateType.Area;

				case ("navigation"):
					return GridTemplate.GridTemplateType.Navigation;

				case ("overview"):
					return GridTemplate.GridTemplateType.WebArticleOverview;

				case ("toc"):
					return GridTemplate.GridTemplateType.Toc;

				case ("database"):
					return GridTemplate.GridTemplateType.Database;

				case ("form"):
					return GridTemplate.GridTemplateType.Form;

				default:
					return GridTemplate.GridTemplateType.Unknown;
			}
		}

		#endregion


		#region ItemTemplate

		/// <summary>
		/// Uses the same spellings as the grid template mapping, except that Article replaces Area;
		/// there is no Area case here.
		/// </summary>
		public static string GetStringByItemTemplateType(ItemTemplateType type)
		{
			switch (type)
			{
				case (ItemTemplateType.Article):
					return "Article";

				case (ItemTemplateType.Navigation):
					return "Navigation";

				case (ItemTemplateType.WebArticleOverview):
					return "Overview";

				case (ItemTemplateType.Toc):
					return "Toc";

				case (ItemTemplateType.Database):
					return "Database";

				case (ItemTemplateType.Form):
					return "Form";

				default:
					return string.Empty;
			}
		}

		public static ItemTemplateType GetItemTemplateTypeByString(string str)
		{
			// "Overview" and "overview" both give WebArticleOverview; unrecognised input gives
			// Unknown, and null input throws.
			switch (str.ToLowerInvariant())
			{
				case ("article"):
					return ItemTemplateType.Article;

				case ("navigation"):
					return ItemTemplateType.Navigation;

				case ("overview"):
					return ItemTemplateType.WebArticleOverview;

				case ("toc"):
					return ItemTemplateType.Toc;

				case ("database"):
					return ItemTemplateType.Database;

				case ("form"):
					return ItemTemplateType.Form;

				default:
					return ItemTemplateType.Unknown;
			}
		}

		#endregion

		#region TextTemplate

		/// <summary>
		/// Only Form has a name; None and any other value give an empty string, which
		/// GetTextTemplateTypeByString reads back as None.
		/// </summary>
		public static string GetStringByTextTemplateType(TextTemplate.TextTemplateType type)
		{
			switch (type)
			{
				case (TextTemplate.TextTemplateType.Form):
					return "Form";

				default:
					return string.Empty;
			}
		}

		public static TextTemplate.TextTemplateType GetTextTemplateTypeByString(string str)
		{
			// Any casing of "form" gives Form; everything else gives None.
			switch (str.ToLowerInvariant())
			{
				case ("form"):
					return TextTemplate.TextTemplateType.Form;

				default:
					return TextTemplate.TextTemplateType.None;
			}
		}

		#endregion
	}
}
