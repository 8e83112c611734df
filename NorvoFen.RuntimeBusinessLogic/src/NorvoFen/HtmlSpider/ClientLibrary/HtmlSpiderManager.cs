// NorvoFen.HtmlSpider.ClientLibrary (a product assembly that is not in the repository; only 006 uses it): downloads a
// website into a folder. Written from its callers (Webbing/Projects/Import); pages are read with HtmlAgilityPack
// (served), in this process.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using HtmlAgilityPack;

namespace NorvoFen.HtmlSpider.ClientLibrary
{
	public static class HtmlSpiderManager
	{
		/// <summary>
		/// Downloads the page at DownloadUrl and every page, image and file of the same host that it links
		/// to, following the links of the HTML pages, into DestinationFolderPath\&lt;host&gt;. Errors of single
		/// downloads go to NotifyAboutException and are skipped.
		/// </summary>
		public static HtmlSpiderProcessResult Process(HtmlSpiderProcessInformation information)
		{
			var start = new Uri(information.DownloadUrl);
			var baseFolder = Path.Combine(information.DestinationFolderPath, start.Host);
			Directory.CreateDirectory(baseFolder);

			var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { start.GetLeftPart(UriPartial.Query) };
			var queue = new Queue<Uri>();
			queue.Enqueue(start);

			using var client = new WebClient();
			while (queue.Count > 0)
			{
				var uri = queue.Dequeue();
				information.OnProgress(seen.Count);
				try
				{
					var data = client.DownloadData(uri);
					var isHtml = client.ResponseHeaders?[HttpResponseHeader.ContentType]?.StartsWith(@"text/html", StringComparison.OrdinalIgnoreCase) == true;
					var filePath = localFilePath(baseFolder, uri, isHtml);
					Directory.CreateDirectory(Path.GetDirectoryName(filePath)!);
					File.WriteAllBytes(filePath, data);

					if (!isHtml) continue;

					var document = new HtmlDocument();
					document.LoadHtml(client.Encoding.GetString(data));
					foreach (var node in document.DocumentNode.SelectNodes(@"//*[@src or @href]") ?? Enumerable.Empty<HtmlNode>())
					{
						var url = node.GetAttributeValue(@"src", null) ?? node.GetAttributeValue(@"href", null);
						if (string.IsNullOrWhiteSpace(url) || url.StartsWith(@"#") || !Uri.TryCreate(uri, url, out var linked)) continue;
						if (linked.Scheme != Uri.UriSchemeHttp && linked.Scheme != Uri.UriSchemeHttps || !linked.Host.Equals(start.Host, StringComparison.OrdinalIgnoreCase)) continue;

						if (seen.Add(linked.GetLeftPart(UriPartial.Query))) queue.Enqueue(linked);
					}
				}
				catch (WebException x)
				{
					information.OnException(x);
				}
			}

			return new HtmlSpiderProcessResult { BaseFolderPath = baseFolder };
		}

		/// <summary>
		/// The path of a downloaded URL below the base folder; a folder URL of an HTML page gets "index.html".
		/// </summary>
		private static string localFilePath(string baseFolder, Uri uri, bool isHtml)
		{
			var path = Uri.UnescapeDataString(uri.AbsolutePath).TrimStart('/');
			if (path.Length == 0 || path.EndsWith(@"/")) path += @"index.html";
			else if (isHtml && Path.GetExtension(path).Length == 0) path += @".html";

			var parts = path.Split('/').Select(p => string.Concat(p.Select(c => Path.GetInvalidFileNameChars().Contains(c) ? '_' : c)));
			return Path.Combine(new[] { baseFolder }.Concat(parts).ToArray());
		}
	}
}
