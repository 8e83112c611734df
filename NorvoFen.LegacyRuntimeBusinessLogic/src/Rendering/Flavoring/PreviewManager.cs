/*
 * Handles inline-editing markers that rendering leaves in HTML as comment-wrapped blocks.
 * BuildInlineEditingLinkString wraps text in link markers. When inline editing is off,
 * RemoveInlineEditingPlaceholders deletes whole marked blocks. When it is on, only the markers are
 * stripped, and the $(InlineEditing.*) variables are filled from the host's resource folder and
 * preview server URL. The static members need no host; only expansion uses it.
 */
using System.Text.RegularExpressions;
using ZetaLongPaths;
using ZetaLongPaths.Native;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring {
	public class PreviewManager
	{
		private const string InlineEditingLinkStartToken = "<!--{ZP-INLINE-EDITING-LINK-START}";
		private const string InlineEditingLinkEndToken = "{ZP-INLINE-EDITING-LINK-END}-->";
		/// <summary>
		/// The lazy group matches each start/end pair on its own; a greedy one would remove
		/// everything from the first start to the last end.
		/// </summary>
		private const string InlineEditingLinkRXPattern = "<!--\\{ZP-INLINE-EDITING-LINK-START\\}(.*?)\\{ZP-INLINE-EDITING-LINK-END\\}-->";
		private const string InlineEditingStartToken = "<!--{ZP-INLINE-EDITING-START}";
		private const string InlineEditingEndToken = "{ZP-INLINE-EDITING-END}-->";
		private const string InlineEditingRXPattern = "<!--\\{ZP-INLINE-EDITING-START\\}(.*?)\\{ZP-INLINE-EDITING-END\\}-->";
		private readonly IRuntimeBusinessLogicHost _host;

		public PreviewManager(IRuntimeBusinessLogicHost host)
		{
			_host = host;
		}

		public static string RemoveInlineEditingPlaceholders(string html, bool keepLinkDecoration = false)
		{
			if (string.IsNullOrEmpty(html)
			    || !
			       (html.Contains(InlineEditingStartToken)
			        || html.Contains(InlineEditingLinkStartToken)))
			{
				return html;
			}
			// Singleline lets '.' cross line breaks, so a marked block may span several lines.
			string newHtml =
				Regex.Replace(html, InlineEditingRXPattern, string.Empty,
				              RegexOptions.Multiline | RegexOptions.Singleline);
			// With keepLinkDecoration set, link blocks survive whole, markers included.
			if (!keepLinkDecoration)
			{
				newHtml =
					Regex.Replace(newHtml, InlineEditingLinkRXPattern, string.Empty,
					              RegexOptions.Multiline | RegexOptions.Singleline);
			}
			return newHtml;
		}

		public static string BuildInlineEditingLinkString(string text)
		{
			// Null or empty text is returned as is, so no empty marker pair is produced.
			if (string.IsNullOrEmpty(text))
			{
				return text;
			}
			return InlineEditingLinkStartToken + text + InlineEditingLinkEndToken;
		}

		public string ExpandInlineEditingPlaceholdersExtended(string html, bool inlineEditingEnabled)
		{
			if (!inlineEditingEnabled)
			{
				return RemoveInlineEditingPlaceholders(html);
			}
			return expandInlineEditingPlaceholders(html);
		}

		private string expandInlineEditingPlaceholders(string html)
		{
			if (string.IsNullOrEmpty(html)
			    || (!html.Contains(InlineEditingStartToken) && !html.Contains(InlineEditingLinkStartToken)))
			{
				return html;
			}
			// Only the markers go and the text between them stays, which is the opposite of the
			// removal path.
			html = html.Replace(InlineEditingLinkStartToken, string.Empty);
			html = html.Replace(InlineEditingLinkEndToken, string.Empty);
			html = html.Replace(InlineEditingStartToken, string.Empty);
			html = html.Replace(InlineEditingEndToken, string.Empty);
			string inlineEditingBaseFolder =
				ZlpPathHelper.Combine(_host.ApplicationResourcesFolder.FullName, "InlineEditing");
			string inlineEditingVirtualBaseFolder =
				Ralvenor.VoyagerLibrary.Common.IO.PathHelper.ConvertFilePathToFileUrl(inlineEditingBaseFolder);
			string inlineEditingVirtualBaseFolderHttp = _host.PreviewWebServerInlineEditingBaseUrl;
			// Each variable ends in its own closing parenthesis, so none is a substring of another
			// and the replacement order does not matter.
			html = html.Replace("$(InlineEditing.BaseFolder)", inlineEditingBaseFolder);
			html = html.Replace("$(InlineEditing.VirtualBaseFolder)", inlineEditingVirtualBaseFolder);
			html = html.Replace("$(InlineEditing.VirtualBaseFolderHttp)", inlineEditingVirtualBaseFolderHttp);
			return html;
		}
	}
}
