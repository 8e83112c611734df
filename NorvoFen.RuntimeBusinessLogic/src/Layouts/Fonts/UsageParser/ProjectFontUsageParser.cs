/*
 * Collects the font families named in a project's attribute values and dynamic settings values,
 * parsing each as text of unknown type.
 */
using MoreLinq;
using NorvoFen.RuntimeBusinessLogic.Layouts.Fonts.Usage;
using NorvoFen.RuntimeBusinessLogic.Webbing;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using System.Collections.Generic;
using System.Linq;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Fonts.UsageParser
{
	public sealed class ProjectFontUsageParser : BaseFontUsageParser
	{
		public ProjectFontUsageParser(WebProject project)
			: base(project)
		{
		}

		public IEnumerable<string> GetUsedFontFamilies(WebProject project)
		{
			// Setting values are turned into strings first, with null passed on for null values,
			// and the set drops duplicates.
			var result = new HashSet<string>();

			// Attributes:
			ProtectCrossThread(() => project.AttributeManager.GetAttributes().ToArray().ForEach(v => ParseAndAdd(result, v.Value, TextType.Unknown)));

			// DynamicSettings:
			ProtectCrossThread(() => project.SettingsDynamic.Values.ToArray().ForEach(v => ParseAndAdd(result, v?.ToString(), TextType.Unknown)));

			return result;
		}
	}
}
