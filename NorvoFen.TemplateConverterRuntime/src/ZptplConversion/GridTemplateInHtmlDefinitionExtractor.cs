/*
 * Finds <zp:grid type="..."> ... </zp:grid> blocks in HTML text with a regex and turns each into a
 * GridTemplateInHtmlDefinition. Nested self-closing <zp:param name value/> tags are collected into
 * its Parameters. The type attribute text is mapped to GridType by a switch that ignores case.
 */
namespace NorvoFen.TemplateConverterRuntime.TemplateConversion.ZptplConversion
{
	using System;
	using System.Collections.Generic;
	using System.Text.RegularExpressions;
	using NorvoFen.ToolsConverterRuntime.Tools;
	
	
	internal sealed class GridTemplateInHtmlDefinitionExtractor
	{
		public enum GridType {
			Unknown,
			Area,
			Toc,
			Menu,
			TopMenuItem,
			XMenu,
			Path,
			WebArticleOverview,
			Database
		}
		/// <summary>
		/// Group 1 is the type attribute. Group 2 is the first run of non-'&lt;' text after the
		/// opening tag. Group 3 is the remainder, taken lazily up to the first &lt;/zp:grid&gt;.
		/// Singleline lets the dot span newlines.
		/// </summary>
		readonly Regex _rx = new Regex("<zp:grid\\s+type\\s*=\\s*\"([\\w_ ]+)\"\\s*>\\s*([^<]+)\\s*(.*?)</zp:grid>", RegexOptions.Singleline);
		/// <summary>
		/// The tag must be self-closing, with name before value. The value must be non-empty and
		/// cannot contain a double quote.
		/// </summary>
		readonly Regex _rxParams = new Regex("<zp:param\\s+name\\s*=\\s*\"([\\w_-]+)\"\\s+value\\s*=\\s*\"([^\"]+)\"\\s*/>", RegexOptions.Singleline);
		public GridTemplateInHtmlDefinition[] Parse(string html,string filePath) {
			var ret = new List<GridTemplateInHtmlDefinition>();
			// Returns an empty array for null, blank, or HTML without "<zp:grid", without running
			// the regex.
			if (string.IsNullOrWhiteSpace(html) || ! html.Contains("<zp:grid")) { return ret.ToArray(); }
			var matches = _rx.Matches(html);
			foreach (Match match in matches) {
				var matchItems = match.GetEffectiveMatchGroups();
				var def = new GridTemplateInHtmlDefinition();
				string paramsStr = matchItems[3].Value;
				foreach (Match paramMatch in _rxParams.Matches(paramsStr)) {
					var paramItems = paramMatch.GetEffectiveMatchGroups();
					string paramName = paramItems[1].Value;
					string valueStr = paramItems[2].Value;
					// If a parameter name appears twice in one block, the later value overwrites
					// the earlier one.
					def.Parameters[paramName] = valueStr;
				}
				def.LoadedFromFilePath = filePath;
				def.FullMatch = match.Value;
				def.TypeName = matchItems[1].Value;
				def.Type = GetHtmlGridDefinitionGridTypeByString(def.TypeName);
				ret.Add(def);
			}
			return ret.ToArray();
		}

		/// <summary>
		/// "data" maps to WebArticleOverview, whereas "overview" matches no case here and yields
		/// Unknown. A null argument throws at ToLowerInvariant.
		/// </summary>
		public static GridType GetHtmlGridDefinitionGridTypeByString(string str) {
			var ret = GridType.Unknown;
			switch (str.ToLowerInvariant()) {
				case "area":
					ret = GridType.Area;
					break;
				case "menu":
					ret = GridType.Menu;
					break;
				case "topmenu_item":
					ret = GridType.TopMenuItem;
					break;
				case "xmenu":
					ret = GridType.XMenu;
					break;
				case "toc":
					ret = GridType.Toc;
					break;
				case "path":
					ret = GridType.Path;
					break;
				case "data":
					ret = GridType.WebArticleOverview;
					break;
				case "database":
					ret = GridType.Database;
					break;
			}
			return ret;
		}
	}
}
