// Stand-in for the maker's Ralvenor.VoyagerLibrary: a list view that sorts its rows by the column header that is clicked.
namespace Ralvenor.VoyagerLibrary.Common
{
    using System;
    using System.Collections;
    using System.Windows.Forms;

    public class SortingListViewControl : ListView
    {
        private int _sortColumn = -1;

        public SortingListViewControl()
        {
            View = View.Details;
        }

        /// <summary>A click sorts by that column, ascending; a second click on it sorts descending.</summary>
        protected override void OnColumnClick(ColumnClickEventArgs e)
        {
            base.OnColumnClick(e);
            Sorting = e.Column == _sortColumn && Sorting == SortOrder.Ascending ? SortOrder.Descending : SortOrder.Ascending;
            _sortColumn = e.Column;
            ListViewItemSorter = new ColumnComparer(e.Column, Sorting);
            Sort();
        }

        private sealed class ColumnComparer : IComparer
        {
            private readonly int _column;
            private readonly SortOrder _order;

            public ColumnComparer(int column, SortOrder order)
            {
                _column = column;
                _order = order;
            }

            public int Compare(object x, object y)
            {
                var a = text((ListViewItem)x);
                var b = text((ListViewItem)y);
                var result = double.TryParse(a, out var da) && double.TryParse(b, out var db)
                    ? da.CompareTo(db)
                    : string.Compare(a, b, StringComparison.CurrentCultureIgnoreCase);
                return _order == SortOrder.Descending ? -result : result;
            }

            private string text(ListViewItem item) => _column < item.SubItems.Count ? item.SubItems[_column].Text : string.Empty;
        }
    }
}
