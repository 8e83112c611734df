/*
 * Collects the font families named in a paragraph's string values and dynamic settings, parsing
 * each as text of unknown type.
 */
using MoreLinq;
using NorvoFen.RuntimeBusinessLogic.Layouts.Fonts.Usage;
using NorvoFen.RuntimeBusinessLogic.Webbing;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using System.Collections.Generic;
using System.Linq;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Fonts.UsageParser
{

	public sealed class ParagraphFontUsageParser : BaseFontUsageParser
	{
		public ParagraphFontUsageParser(WebProject project)
			: base(project)
		{
		}

		public IEnumerable<string> GetUsedFontFamilies(WebParagraph paragraph)
		{
			// The set drops families found more than once. Each collection is copied with ToArray
			// and read inside ProtectCrossThread before parsing, and non-string values are
			// ignored.
			var result = new HashSet<string>();

			// Values:
			// ReSharper disable ArrangeStaticMemberQualifier
			ProtectCrossThread(() => paragraph.Values.Values.OfType<string>().ToArray().ForEach(v => ParseAndAdd(result, v, TextType.Unknown)));
			// ReSharper restore ArrangeStaticMemberQualifier

			// DynamicSettings:
			ProtectCrossThread(() => paragraph.DynamicSettings.Values.ToArray().ForEach(v => ParseAndAdd(result, v, TextType.Unknown)));

			return result;
		}
	}
}
