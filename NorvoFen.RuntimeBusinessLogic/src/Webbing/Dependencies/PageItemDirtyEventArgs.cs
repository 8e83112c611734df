/*
 * Event data that carries one web page item. The item is set in the constructor and can only be
 * read afterwards.
 */
using System;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Dependencies
{
    public class PageItemDirtyEventArgs : EventArgs
    {
        private readonly NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Common.WebPageItem _pageItem;

        public PageItemDirtyEventArgs(NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Common.WebPageItem pageItem)
        {
            _pageItem = pageItem;
        }

        public NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Common.WebPageItem PageItem
        {
            get { return _pageItem; }
        }
    }
}
