// Stand-in for the maker's ZetaHtmlImporterLibrary (written from its callers): finds the imported page that a menu
// entry links to.
using System;
using System.Linq;
using ZetaHtmlImporterLibrary.Results;

namespace ZetaHtmlImporterLibrary.Parser
{
    public static class MenuHelper
    {
        /// <summary>
        /// Null when the entry links to no page of the import (an outside address, a missing file).
        /// </summary>
        public static ImportedPage GetPageByMenuItem(HtmlImportResult result, MenuItem menuItem)
        {
            var uri = menuItem.Info.Url?.AbsoluteUri;
            if (uri == null || !uri.IsFile) return null;
            return result.AllPages.FirstOrDefault(page => string.Equals(page.FilePath, uri.LocalPath, StringComparison.OrdinalIgnoreCase));
        }
    }
}
