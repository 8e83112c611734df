// Stand-in for the maker's ZetaHtmlImporterLibrary (written from its callers): what pages and resources share: their
// file, the URLs under which the pages linked them, and the ID of what the caller made of them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ZetaHtmlSpider.Downloader;

namespace ZetaHtmlImporterLibrary.Results
{
    public abstract class ImportedResourceBase
    {
        private readonly List<UriResourceInformation> _virtualUris = new List<UriResourceInformation>();

        protected ImportedResourceBase(string filePath)
        {
            FilePath = filePath;
            Uri = new UriResourceInformation(filePath, new Uri(filePath));
        }

        public string FilePath { get; }

        public string FileName => Path.GetFileName(FilePath);

        public UriResourceInformation Uri { get; }

        public int PersitedObjectID { get; set; }

        internal void AddVirtualUri(UriResourceInformation uri)
        {
            if (_virtualUris.All(known => known.OriginalUrl != uri.OriginalUrl)) _virtualUris.Add(uri);
        }

        /// <summary>
        /// Every URL under which a page linked this, longest first.
        /// </summary>
        public UriResourceInformation[] GetAllVirtualUrisSorted() =>
            _virtualUris.OrderByDescending(uri => uri.OriginalUrl.Length).ToArray();
    }
}
