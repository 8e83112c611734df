using System.Collections.Generic;
using DevExpress.XtraGrid.Views.Grid;

namespace NorvoFen.RuntimeGui.ExtendedGrid
{
    /// <summary>
    /// Extension methods for DevExpress XtraGrid components.
    /// </summary>
    public static class XtraGridExtensionMethods
    {
        /// <summary>
        /// Selects the single row.
        /// </summary>
        /// <remarks>This is required because display filters cause the selection made
        /// with SelectRow() not to be visible. The work-around is to set FocusedRowHandle
        /// and then call SelectRow().</remarks>
        public static void SafeSelectSingleRow(GridView gridView, int rowHandle)
        {
            gridView.FocusedRowHandle = rowHandle;
            gridView.SelectRow(rowHandle);
        }

        /// <summary>
        /// Gets the row handles for all visible data rows.
        /// </summary>
        public static int[] GetAllRows(GridView gridView)
        {
            List<int> rowHandles = new List<int>();
            // RowCount counts visible rows, so the loop walks visible indexes, maps each to a row
            // handle, and skips non-data rows such as group rows.
            for (int rowIndex = 0; rowIndex < gridView.RowCount; rowIndex++)
            {
                int handle = gridView.GetVisibleRowHandle(rowIndex);
                if (gridView.IsDataRow(handle))
                {
                    rowHandles.Add(handle);
                }
            }
            // An empty grid yields an empty array, never null.
            return rowHandles.ToArray();
        }

        /// <summary>
        /// Determines whether exactly one grid data row is selected.
        /// </summary>
        public static bool IsOneDataRowSelected(GridView gridView)
        {
            // Checking the count first guarantees GetSelectedRows() has an element at index 0. A
            // single selected group row still yields false.
            if (gridView.SelectedRowsCount != 1)
            {
                return false;
            }
            int rowHandle = gridView.GetSelectedRows()[0];
            return gridView.IsDataRow(rowHandle);
        }

        /// <summary>
        /// Determines whether any data row is selected.
        /// </summary>
        public static bool AreAnyDataRowsSelected(GridView gridView)
        {
            if (gridView.SelectedRowsCount <= 0)
            {
                return false;
            }
            // A selection made only of group rows yields false.
            foreach (int rowHandle in gridView.GetSelectedRows())
            {
                if (gridView.IsDataRow(rowHandle))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
