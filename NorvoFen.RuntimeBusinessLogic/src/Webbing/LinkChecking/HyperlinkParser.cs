// Finds the hyperlinks (a and area href) of an HTML text for the link check; written from LinkCheckingController's calls.
using System;
using System.Collections.Generic;
using HtmlAgilityPack;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.LinkChecking;

internal sealed class HyperlinkParser
{
	/// <summary>The last href that could not be made a URI; that link is skipped.</summary>
	public Exception? LastError { get; private set; }

	public IList<Uri> ExtractAllHyperlinks(string? html)
	{
		var result = new List<Uri>();
		if (string.IsNullOrEmpty(html)) return result;

		var doc = new HtmlDocument();
		doc.LoadHtml(html);
		var nodes = doc.DocumentNode.SelectNodes("//a[@href]|//area[@href]");
		if (nodes == null) return result;

		foreach (var node in nodes)
		{
			var href = HtmlEntity.DeEntitize(node.GetAttributeValue("href", string.Empty)).Trim();
			if (href.Length == 0) continue;
			try
			{
				result.Add(new Uri(href, UriKind.RelativeOrAbsolute));
			}
			catch (UriFormatException ex)
			{
				LastError = ex;
			}
		}
		return result;
	}
}
