// Stand-in for the maker's Ralvenor.VoyagerLibrary: options of FormHelper.ResizeListViewColumns.
namespace Ralvenor.VoyagerLibrary.WinForms.Common
{
    public class ListViewSizeOptions
    {
        /// <summary>Leave room for a vertical scroll bar.</summary>
        public bool SubtractVerticalScrollBarWidth { get; set; } = true;
    }
}
