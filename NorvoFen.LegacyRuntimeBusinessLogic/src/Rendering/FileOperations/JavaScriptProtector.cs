/*
 * Swaps each script block in HTML for a unique placeholder and later puts the blocks back.
 * ProtectScripts records each block under its placeholder in a per-instance dictionary, so
 * UnprotectScripts must be called on the same instance. Placeholders are HTML comments holding a
 * GUID. On the way back they are matched by a pattern that allows any whitespace inside the
 * comment.
 */
using System.Collections.Generic;
using System;
using System.Text.RegularExpressions;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Rendering.FileOperations
{
	public sealed class JavaScriptProtector
	{
		#region Constants

		private const string InlineScriptQuickSubstring = "<script";
		/// <summary>
		/// The lazy pattern matches from each "&lt;script" to the nearest "&lt;/script&gt;", across
		/// lines and in any case.
		/// </summary>
		private const string InlineScriptRegexPattern = "<script.*?>.*?</script>";

		#endregion Constants

		#region Fields

		private readonly Dictionary<string, ValueInfo> _protects = new Dictionary<string, ValueInfo>();

		#endregion Fields

		#region Other Methods

		public string ProtectScripts(string html)
		{
			if (string.IsNullOrEmpty(html))
				return html;

			html = doProtectScripts(html, InlineScriptQuickSubstring, InlineScriptRegexPattern, true);

			return html;
		}

		private string doProtectScripts(string html, string quickSubstring, string regexPattern, bool replacementInsideComments)
		{
			if (html.IndexOf(quickSubstring, StringComparison.InvariantCultureIgnoreCase) < 0)
				return html;

			var matches = Regex.Matches(html, regexPattern, RegexOptions.IgnoreCase | RegexOptions.Singleline);
			foreach (Match m in matches)
			{
				// Replace swaps every copy of the block, so a repeated script shares one
				// placeholder, and the later duplicate match finds nothing left to replace.
				var random = Guid.NewGuid().ToString("N");
			    var pattern = string.Empty;

				if (replacementInsideComments)
				{
				    pattern = string.Format("<!--\\s*{0}\\s*-->", random);
					random = string.Format("<!-- {0} -->", random);
					html = html.Replace(m.Value, random);
				}
				else
				{
					html = html.Replace(m.Value, random);
				}

				_protects.Add(random, new ValueInfo { Value = m.Value, RegexPattern = pattern });
			}

			return html;
		}

		public string UnprotectScripts(string html)
		{
			if (string.IsNullOrEmpty(html))
				return html;

			foreach (var key in _protects.Keys)
			{
				var info = _protects[key];

				if (string.IsNullOrEmpty(info.RegexPattern))
					html = html.Replace(key, info.Value);
				else
					html = Regex.Replace(html, info.RegexPattern, info.Value.Replace("$", "$$"), RegexOptions.IgnoreCase);
			}

			return html;
		}

		#endregion Other Methods

		#region Nested Types

		private class ValueInfo
		{
			#region Properties

			public string Value { get; set; }
			public string RegexPattern { get; set; }

			#endregion Properties
		}
		#endregion Nested Types
	}
}
