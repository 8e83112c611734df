// Stand-in for the maker's Ralvenor.EnterpriseLibrary (ListViewSizeOptions): how FormHelper sizes list view columns.
namespace Ralvenor.EnterpriseLibrary.Windows.Common
{
    public class ListViewSizeOptions
    {
        public ListViewSizeOptions()
        {
            SubtractVerticalScrollBarWidth = true;
        }

        /// <summary>
        /// Leaves room for a vertical scroll bar when spreading the width over the columns.
        /// </summary>
        public bool SubtractVerticalScrollBarWidth { get; set; }
    }
}
