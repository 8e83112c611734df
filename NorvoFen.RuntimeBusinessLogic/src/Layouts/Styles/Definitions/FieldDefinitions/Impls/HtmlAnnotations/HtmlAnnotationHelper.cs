/*
 * Builds complete HTML documents for annotation text by wrapping plain text or fragments in a page
 * whose inline CSS comes from the environment's font and colors. After wrapping,
 * "{online-command-...}" tokens are replaced with the environment's command URLs. The internal
 * overload also fills context page URLs and "{context-item-...}" values from live storage. Text
 * that already contains "<html" anywhere, in any case, is returned unchanged, so none of its
 * placeholders are expanded.
 */
using System;
using System.Globalization;
using Ralvenor.VoyagerLibrary.Tools.Text;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Layouts.Tools;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Misc;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Impls.HtmlAnnotations;

public static class HtmlAnnotationHelper
{
	private static string defaultEncoding => "unicode";

	public static string MakeFullHtmlDocument(IHtmlAnnotationEnvironment env, string text)
	{
		if (string.IsNullOrEmpty(text) || !text.Contains("<html", StringComparison.InvariantCultureIgnoreCase))
		{
			string expandedOnlineCommandUrls = getStaticDocumentBodyHtml(env, "utf-8").Replace("{content}", FormatTextAsHtml((text ?? string.Empty).Trim()));
			expandedOnlineCommandUrls = ExpandOnlineCommandUrl(env, expandedOnlineCommandUrls);
			return expandedOnlineCommandUrls;
		}
		return text;
	}

	/// <summary>
	/// Unlike the public overload, this one also fills page and item placeholders; online command
	/// tokens are expanded last, inside replacePagePlaceholders.
	/// </summary>
	internal static string MakeFullHtmlDocument(IHtmlAnnotationEnvironment env, string text, WebPage contextPage, ISimpleLiveNameValueStorage liveOtherValues)
	{
		if (string.IsNullOrEmpty(text) || !text.Contains("<html", StringComparison.InvariantCultureIgnoreCase))
		{
			return replacePagePlaceholders(getStaticDocumentBodyHtml(env, "utf-8").Replace("{content}", FormatTextAsHtml((text ?? string.Empty).Trim())), contextPage, env, liveOtherValues);
		}
		return text;
	}

	/// <summary>
	/// Text with a '&lt;' followed later by a '&gt;' is taken as markup and returned as is;
	/// anything else goes through HtmlHelper.FormatMultiLine. For example, "a &lt; b" has no '&gt;'
	/// and gets formatted, and so does "x &gt; y &lt; z", because its first '&gt;' comes before its
	/// first '&lt;'.
	/// </summary>
	public static string FormatTextAsHtml(string s)
	{
		int tagStart = s.IndexOf('<');
		int tagEnd = s.IndexOf('>');
		if (tagStart >= 0 && tagEnd > tagStart)
		{
			return s;
		}
		return HtmlHelper.FormatMultiLine(s);
	}

	private static string replacePagePlaceholders(string result, WebPage contextPage, IHtmlAnnotationEnvironment env, ISimpleLiveNameValueStorage liveOtherValues)
	{
		if (!string.IsNullOrEmpty(result))
		{
			if (result.Contains("{context-page-url}"))
			{
				result = result.Replace("{context-page-url}", getPageUrl(contextPage, omitExtension: false));
			}
			if (result.Contains("{context-page-url-noext}"))
			{
				result = result.Replace("{context-page-url-noext}", getPageUrl(contextPage, omitExtension: true));
			}
			// Without live values, item placeholders stay literal and only command tokens are
			// expanded.
			if (liveOtherValues == null)
			{
				return ExpandOnlineCommandUrl(env, result);
			}
			// A token with no closing brace ends the loop. Each key is looked up with an
			// empty-string default, and every copy of its token is replaced. The search then
			// resumes at the start position plus the value's length: "{context-item-a}x" with a =
			// "1" becomes "1x", and the next search starts at 1.
			for (int placeholderStart = result.IndexOf("{context-item-", StringComparison.Ordinal); placeholderStart >= 0; placeholderStart = result.IndexOf("{context-item-", placeholderStart, StringComparison.Ordinal))
			{
				int placeholderEnd = result.IndexOf('}', placeholderStart + "{context-item-".Length);
				if (placeholderEnd <= placeholderStart)
				{
					break;
				}
				string key = result.Substring(placeholderStart + "{context-item-".Length, placeholderEnd - (placeholderStart + "{context-item-".Length));
				string placeholder = result.Substring(placeholderStart, placeholderEnd - placeholderStart + 1);
				string valueForKey = liveOtherValues.GetValueForKey(key, string.Empty);
				result = result.Replace(placeholder, valueForKey);
				placeholderStart += valueForKey?.Length ?? 0;
			}
			result = ExpandOnlineCommandUrl(env, result);
			return result;
		}
		return result;
	}

	/// <summary>
	/// Computes the page URL relative to a temporary in-memory root page at "/", then prefixes the
	/// project's WWW address unless the result is already absolute. A null page yields an empty
	/// string.
	/// </summary>
	private static string getPageUrl(WebPage contextPage, bool omitExtension)
	{
		if (contextPage == null)
		{
			return string.Empty;
		}
		string relativeVirtualPageUrlFromTo = contextPage.WebProject?.PageManager.GetRelativeVirtualPageUrlFromTo(new WebPage(contextPage.ProjectFolder)
		{
			IsTemporaryInMemoryOnly = true,
			FolderName = "/",
			ProjectFolder = contextPage.ProjectFolder
		}, contextPage, contextPage.WebProject?.GetLayout(false), new StoreInformation(OutputFlavor.Output), wantExpandInternalUrls: false, omitExtension);
		if (UrlAbsoluter.IsAbsoluteUrl(relativeVirtualPageUrlFromTo))
		{
			return relativeVirtualPageUrlFromTo;
		}
		return ZspPathHelper.CombineVirtual(contextPage.WebProject?.SettingsGeneral.WwwAddressWithProtocol, relativeVirtualPageUrlFromTo);
	}

	/// <summary>
	/// The font size is formatted with the invariant culture so the CSS always gets a decimal
	/// point; 9.5 gives "font-size: 9.5pt". Colors become "#RRGGBB" from their R, G and B bytes.
	/// The template keeps "{content}" for the caller to fill.
	/// </summary>
	private static string getStaticDocumentBodyHtml(IHtmlAnnotationEnvironment env, string charSet)
	{
		string fontFace = env.FontFace;
		float fontSizeInPt = env.FontSizeInPt;
		string arg = string.Format(CultureInfo.InvariantCulture, "font-family: {0}; font-size: {1}pt; ", fontFace, fontSizeInPt);
		string input = "body { {font-style}; margin: 0; padding:0; border: 0; color: {text-color}; } \r\n                ul { margin-bottom: 0px}\r\n                p { margin-top: 15px; margin-bottom: 0px; }\r\n                li { margin-bottom: 5pt; } \r\n                a { color: {link-color}; text-decoration:none; } \r\n                a:hover { text-decoration:underline; } \r\n                table { {font-style}; } \r\n                tr { {font-style}; } \r\n                th { padding:1px; border-top: 2px inset #777; border-right: 2px inset #fff; border-bottom: 2px inset #aaa; border-left: 2px inset #fff; font-weight: bold; {font-style}; } \r\n                td { padding: 1px; border: 2px inset #fff; {font-style}; }".Replace("{font-style}", arg);
		input = input.Replace("{link-color}", $"#{env.LinkColor.R:X02}{env.LinkColor.G:X02}{env.LinkColor.B:X02}");
		input = input.Replace("{text-color}", $"#{env.TextColor.R:X02}{env.TextColor.G:X02}{env.TextColor.B:X02}");
		return "<html>\r\n                    <head>\r\n                        <style>\r\n                            {inline-css}\r\n                        </style>\r\n                    </head>\r\n                    <body>{content}</body>\r\n                </html>".Replace("{inline-css}", input).Replace("{charset}", string.IsNullOrEmpty(charSet) ? defaultEncoding : charSet);
	}

	/// <summary>
	/// Uses the same scan as the item loop: every copy of "{online-command-name}" is replaced with
	/// env.GetOnlineCommandUrl(name), and scanning resumes past the inserted URL's length. A null
	/// html is returned as null.
	/// </summary>
	private static string ExpandOnlineCommandUrl(IHtmlAnnotationEnvironment env, string html)
	{
		for (int i = html?.IndexOf("{online-command-", StringComparison.Ordinal) ?? (-1); i >= 0; i = html?.IndexOf("{online-command-", i, StringComparison.Ordinal) ?? (-1))
		{
			int commandEnd = html?.IndexOf('}', i + "{online-command-".Length) ?? (-1);
			if (commandEnd <= i)
			{
				break;
			}
			string commandText = html?.Substring(i + "{online-command-".Length, commandEnd - (i + "{online-command-".Length));
			string oldValue = html?.Substring(i, commandEnd - i + 1);
			string onlineCommandUrl = env.GetOnlineCommandUrl(commandText);
			html = html?.Replace(oldValue ?? string.Empty, onlineCommandUrl);
			i += onlineCommandUrl?.Length ?? 0;
		}
		return html;
	}
}
