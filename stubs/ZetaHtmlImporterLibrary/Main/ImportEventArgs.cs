// Stand-in for the maker's ZetaHtmlImporterLibrary (written from its callers): the file that Htmlmporter works on, and
// the error it met there.
using System;

namespace ZetaHtmlImporterLibrary.Main
{
    public class ImportEventArgs : EventArgs
    {
        public string FilePath { get; set; }
        public Exception Error { get; set; }
    }
}
