/*
 * Holds page counts. The invisible counts are worked out as the total minus the visible count,
 * never going below 0.
 */
using System;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Pages
{
    public class PageStatistics
    {
        public int TotalPagesCount { get; set; }
        public int PagesInternetVisibleCount { get; set; }
        /// <summary>
        /// For example, 10 total pages with 12 reported visible gives 0, not -2.
        /// </summary>
        public int PagesInternetInvisibleCount { get { return Math.Max(0, TotalPagesCount - PagesInternetVisibleCount); } }
        public int PagesMenuVisibleCount { get; set; }
        public int PagesMenuInvisibleCount { get { return Math.Max(0, TotalPagesCount - PagesMenuVisibleCount); } }
        public int PagesWithUrlCount { get; set;}
    }
}
