/*
 * Strips ASP-style "<% %>" blocks and then "<?php ?>" blocks from HTML. The regex is skipped when
 * a cheap substring test finds no opening delimiter.
 */
using System.Text.RegularExpressions;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Rendering.FileOperations
{
	public static class ScriptRemover
	{
		#region Constants

		private const string AspQuickSubstring = "<%";
		private const string AspRegexPattern = "<%.*?%>";

		private const string PhpQuickSubstring = "<?";
		/// <summary>
		/// This pattern is case-sensitive, so "&lt;?PHP" and "&lt;?xml ... ?&gt;" are left in
		/// place.
		/// </summary>
		private const string PhpRegexPattern = @"<\?php.*?\?>";

		#endregion Constants

		#region Other Methods

		public static string RemoveScripts(string html)
		{
			html = doRemoveScripts(html, AspQuickSubstring, AspRegexPattern);
			html = doRemoveScripts(html, PhpQuickSubstring, PhpRegexPattern);
	
			return html;
		}

		private static string doRemoveScripts(string html, string quickSubstring, string regexPattern)
		{
			if (string.IsNullOrEmpty(html) || !html.Contains(quickSubstring))
				return html;

			// Singleline lets a block span several lines, and the lazy match removes each block
			// separately.
			return Regex.Replace(html, regexPattern, string.Empty, RegexOptions.Singleline);
		}

		#endregion Other Methods
	}
}
