// Stand-in for the maker's ZetaHtmlSpider (written from its callers): downloads a website, following the links of its
// HTML pages (read with HtmlAgilityPack), into a folder, and points the links of the saved pages at the local copies.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using HtmlAgilityPack;

namespace ZetaHtmlSpider.Downloader
{
    public class WebSiteDownloader
    {
        private const string ContentLinks = "//a[@href]|//img[@src]|//link[@href]";
        private const string AllLinks = ContentLinks + "|//script[@src]|//iframe[@src]|//frame[@src]|//embed[@src]|//source[@src]";

        private readonly WebSiteDownloaderOptions _options;

        public WebSiteDownloader(WebSiteDownloaderOptions options)
        {
            _options = options;
        }

        public event EventHandler<ProcessingUrlEventArgs> ProcessingUrl;
        public event EventHandler<DownloadErrorOccurredEventArgs> DownloadErrorOccurred;
        public event EventHandler<ReplaceErrorOccurredEventArgs> ReplaceErrorOccurred;

        public WebSiteDownloaderResult Process()
        {
            var start = _options.DownloadUri;
            var baseFolder = hostFolder(start);
            if (_options.ForceNew && Directory.Exists(baseFolder)) Directory.Delete(baseFolder, true);
            Directory.CreateDirectory(baseFolder);

            var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { withoutFragment(start) };
            var queue = new Queue<KeyValuePair<Uri, int>>();
            queue.Enqueue(new KeyValuePair<Uri, int>(start, 0));

            while (queue.Count > 0)
            {
                var next = queue.Dequeue();
                var uri = next.Key;
                var depth = next.Value;
                ProcessingUrl?.Invoke(this, new ProcessingUrlEventArgs { Uri = uri, UserState = _options.UserState });

                string contentType;
                byte[] data;
                try
                {
                    data = download(uri, out contentType);
                }
                catch (WebException x)
                {
                    DownloadErrorOccurred?.Invoke(this, new DownloadErrorOccurredEventArgs { Uri = uri, Exception = x, UserState = _options.UserState });
                    continue;
                }

                var filePath = localFilePath(uri);
                Directory.CreateDirectory(Path.GetDirectoryName(filePath));
                if (contentType == null || !contentType.StartsWith("text/html", StringComparison.OrdinalIgnoreCase))
                {
                    File.WriteAllBytes(filePath, data);
                    continue;
                }

                var document = new HtmlDocument();
                document.LoadHtml(System.Text.Encoding.UTF8.GetString(data));
                foreach (var node in document.DocumentNode.SelectNodes(_options.IgnoreNonContentElements ? ContentLinks : AllLinks) ?? Enumerable.Empty<HtmlNode>())
                {
                    var attribute = node.Attributes["href"] ?? node.Attributes["src"];
                    var url = HtmlEntity.DeEntitize(attribute.Value);
                    if (url.StartsWith("#") || !Uri.TryCreate(uri, url, out var linked)) continue;
                    if (linked.Scheme != Uri.UriSchemeHttp && linked.Scheme != Uri.UriSchemeHttps) continue;
                    if (_options.StayOnSite && !linked.Host.Equals(start.Host, StringComparison.OrdinalIgnoreCase)) continue;
                    if (depth + 1 > _options.MaximumLinkDepth) continue;

                    if (seen.Add(withoutFragment(linked))) queue.Enqueue(new KeyValuePair<Uri, int>(linked, depth + 1));

                    try
                    {
                        attribute.Value = relativeUrl(filePath, localFilePath(linked)) + linked.Fragment;
                    }
                    catch (Exception x) when (x is ArgumentException || x is UriFormatException || x is PathTooLongException)
                    {
                        var args = new ReplaceErrorOccurredEventArgs { Uri = linked, Exception = x, UserState = _options.UserState };
                        ReplaceErrorOccurred?.Invoke(this, args);
                        if (args.WantDefaultExceptionBehaviour) throw;
                    }
                }

                document.Save(filePath, System.Text.Encoding.UTF8);
            }

            return new WebSiteDownloaderResult { BaseFolderPath = baseFolder };
        }

        private byte[] download(Uri uri, out string contentType)
        {
            var request = (HttpWebRequest)WebRequest.Create(uri);
            request.UserAgent = _options.UserAgent;
            request.AllowAutoRedirect = _options.AllowAutoRedirect;
            using (var response = (HttpWebResponse)request.GetResponse())
            using (var stream = response.GetResponseStream())
            using (var memory = new MemoryStream())
            {
                stream.CopyTo(memory);
                contentType = response.ContentType;
                return memory.ToArray();
            }
        }

        private string hostFolder(Uri uri) => Path.Combine(_options.DestinationFolderPath, uri.Host);

        private static string withoutFragment(Uri uri) => uri.GetLeftPart(UriPartial.Query);

        /// <summary>
        /// The path of a URL's copy below its host's folder: a folder URL gets "index.html", a page without
        /// extension ".html"; a query becomes part of the file name.
        /// </summary>
        private string localFilePath(Uri uri)
        {
            var path = Uri.UnescapeDataString(uri.AbsolutePath).TrimStart('/');
            if (path.Length == 0 || path.EndsWith("/")) path += "index.html";
            var extension = Path.GetExtension(path);
            if (uri.Query.Length > 1) path = path.Substring(0, path.Length - extension.Length) + "_" + uri.Query.Substring(1) + (extension.Length == 0 ? ".html" : extension);
            else if (extension.Length == 0) path += ".html";

            var invalid = Path.GetInvalidFileNameChars();
            var parts = path.Split('/').Select(part => new string(part.Select(c => invalid.Contains(c) ? '_' : c).ToArray()));
            return Path.Combine(new[] { hostFolder(uri) }.Concat(parts).ToArray());
        }

        private static string relativeUrl(string fromFilePath, string toFilePath) =>
            new Uri(fromFilePath).MakeRelativeUri(new Uri(toFilePath)).OriginalString;
    }
}
