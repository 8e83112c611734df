// Stand-in for the maker's Ralvenor.EnterpriseLibrary (ExtendedListViewControl): the library's base list view, a WinForms ListView.
using System.Windows.Forms;

namespace Ralvenor.EnterpriseLibrary.Windows.Controls
{
    public class ExtendedListViewControl : ListView
    {
        public ExtendedListViewControl()
        {
            DoubleBuffered = true;
        }
    }
}
