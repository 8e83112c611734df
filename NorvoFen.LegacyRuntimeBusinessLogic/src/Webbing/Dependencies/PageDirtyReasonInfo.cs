/*
 * Keeps a page-dirty reason in memory. The type, page ID, page name and text are set through
 * properties, and the time is fixed when the object is created. PageDirtyEventArgs carries no
 * data.
 */
using System;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Dependencies
{
    public class PageDirtyEventArgs : EventArgs
    {
    }

    internal class PageDirtyReasonInfo
    {
        /// <summary>
        /// Local time, taken once at construction; Date has no setter, so it cannot be changed
        /// later.
        /// </summary>
        private readonly DateTime _date = DateTime.Now;

        public PageDirtyReasonInfo()
        {
        }

        public DependencyDirtyReasonType Type { get; set; }

        public int PageID { get; set; }

        public string PageName { get; set; }

        public string Reason { get; set; }

        public DateTime Date
        {
            get { return _date; }
        }
    }
}
