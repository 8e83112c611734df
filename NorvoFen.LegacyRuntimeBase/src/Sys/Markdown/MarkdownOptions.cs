/*
 * Plain settable option flags plus an empty-element suffix string; this class only stores them and
 * applies none.
 */
namespace NorvoFen.LegacyRuntimeBase.Sys.Markdown
{
	public class MarkdownOptions {
		public bool AutoHyperlink { get; set; }
		public bool AutoNewlines { get; set; }
		public string EmptyElementSuffix { get; set; }
		public bool EncodeProblemUrlCharacters { get; set; }
		public bool LinkEmails { get; set; }
		public bool StrictBoldItalic { get; set; }
	}
}
