// Stand-in for the maker's Ralvenor.EnterpriseLibrary (FormHelper): layout helpers for WinForms controls.
using System;
using System.Windows.Forms;

namespace Ralvenor.EnterpriseLibrary.Windows.Common
{
    public static class FormHelper
    {
        /// <summary>
        /// Gives each column its fraction of the list's client width (the first fraction to the
        /// first column, and so on); columns past the fractions given keep their width.
        /// </summary>
        public static void ResizeListViewColumns(ListView listView, ListViewSizeOptions options, params double[] columnFractions)
        {
            var width = listView.ClientSize.Width;
            if (options != null && options.SubtractVerticalScrollBarWidth)
            {
                width -= SystemInformation.VerticalScrollBarWidth;
            }
            width = Math.Max(0, width);
            var count = Math.Min(listView.Columns.Count, columnFractions.Length);
            for (var i = 0; i < count; i++)
            {
                listView.Columns[i].Width = (int)(width * columnFractions[i]);
            }
        }
    }
}
