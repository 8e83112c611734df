/*
 * Describes one sitemap: its scope and origin pages, output file path, computed file URL and
 * public URL.
 */
using System.Collections.Generic;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Sitemaps {
public sealed class SitemapInformation {
	/// <summary>
	/// Setters are internal, so code outside this assembly can only read these values.
	/// </summary>
	public WebPage ScopePage {
		get; internal set;
	}
	public WebPage PageFrom { get; internal set; }
	public string SitemapFileUrl { get; internal set; }
	public ZetaLongPaths.ZlpFileInfo SitemapFilePath { get; internal set; }
	public string SitemapUrl { get; internal set; }
}
public class SitemapInformationCollection : List<SitemapInformation> {}
}
