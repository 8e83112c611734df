// Stand-in for the maker's Ralvenor.EnterpriseLibrary (SortingListViewControl): a list view that sorts by the column clicked.
using System;
using System.Collections;
using System.Windows.Forms;

namespace Ralvenor.EnterpriseLibrary.Windows.Controls
{
    /// <summary>
    /// A click on a column header sorts the items by that column's text (ignoring case); a
    /// second click on the same column reverses the order.
    /// </summary>
    public class SortingListViewControl : ExtendedListViewControl
    {
        private int _sortColumn = -1;
        private SortOrder _sortOrder = SortOrder.None;

        protected override void OnColumnClick(ColumnClickEventArgs e)
        {
            base.OnColumnClick(e);
            _sortOrder = e.Column == _sortColumn && _sortOrder == SortOrder.Ascending ? SortOrder.Descending : SortOrder.Ascending;
            _sortColumn = e.Column;
            ListViewItemSorter = new ColumnComparer(_sortColumn, _sortOrder);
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
                var result = string.Compare(text((ListViewItem)x), text((ListViewItem)y), StringComparison.CurrentCultureIgnoreCase);
                return _order == SortOrder.Descending ? -result : result;
            }

            private string text(ListViewItem item)
            {
                return _column < item.SubItems.Count ? item.SubItems[_column].Text : string.Empty;
            }
        }
    }
}
