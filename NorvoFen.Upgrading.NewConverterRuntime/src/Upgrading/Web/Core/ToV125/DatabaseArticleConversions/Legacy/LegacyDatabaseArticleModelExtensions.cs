/*
 * Turns a parsed legacy database article into a DataTable named DB. AsTable copies the rows and
 * may sort them by their Sortierung cell. It then adds one column per distinct cell name, in order
 * of first appearance in the unsorted rows. It fills one DataRow per model row, removes Sortierung
 * and every column holding only null, DBNull or whitespace strings, and passes the result to
 * LegacyDataTableMerger.Merge. A null model or one without rows yields an empty table that is
 * still merged.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Ralvenor.VoyagerLibrary.Common;
using ZetaLongPaths;

namespace NorvoFen.Upgrading.NewConverterRuntime.Upgrading.Web.Core.ToV125.DatabaseArticleConversions.Legacy
{
    /// <summary>
    /// LegacyDatabaseArticleModelExtensions
    /// </summary>
    internal static class LegacyDatabaseArticleModelExtensions
    {
        /// <summary>
        /// Matched case-insensitively; it is used for ordering and is always removed from the
        /// finished table.
        /// </summary>
        private const string SortierungColumnName = @"Sortierung";

        /// <summary>
        /// AsTable
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public static DataTable AsTable(this LegacyDatabaseArticleModel model)
		{
            // The database table table, to be generated
            var table = new DataTable("DB");

            if (model?.Rows != null && model.Rows.Any())
            {
                // Sort the rows using the "Sortierung" column, if available
                var rowsInModel = new List<LegacyDatabaseArticleRowModel>(model.Rows);

                // The rows are sorted only when the first row has a Sortierung cell; rows without
                // one compare using ConvertHelper.ToInt32(null). List.Sort is not stable, so rows
                // with equal Sortierung may swap places.
                if (rowsInModel.First().Cells.Any(c => c.ColumnName.EqualsNoCase(SortierungColumnName)))
                    rowsInModel.Sort((x, y) =>
                        {
                            var cellX = x.Cells.FirstOrDefault(c => c.ColumnName.EqualsNoCase(SortierungColumnName));
                            var cellY = y.Cells.FirstOrDefault(c => c.ColumnName.EqualsNoCase(SortierungColumnName));
                            int sortierungX = ConvertHelper.ToInt32(cellX?.Value);
                            int sortierungY = ConvertHelper.ToInt32(cellY?.Value);
                            return sortierungX.CompareTo(sortierungY);
                        });

                // The next step is to create the table; first the columns
                foreach (var row in model.Rows)
                    foreach (var cell in row.Cells)
                        if (!table.Columns.Contains(cell.ColumnName))
                            table.Columns.Add(new DataColumn(cell.ColumnName));

                // Secondly, the rows
                foreach (var row in rowsInModel)
                {
                    // Each new row is attached to the table first and then filled; cells absent
                    // from a model row stay DBNull.
                    var newRow = table.NewRow();
                    table.Rows.Add(newRow);
                    // DataTable column lookups ignore case, so cells named Name and name fill one
                    // column, and a repeated name in a row keeps the last value.
                    foreach (var cell in row.Cells)
                        newRow[cell.ColumnName] = cell.Value;
                }

                // remove empty columns
                var emptyColumns = new List<DataColumn>();
                foreach (DataColumn column in table.Columns)
                {
                    if (column.ColumnName.EqualsNoCase(SortierungColumnName))
                    {
                        emptyColumns.Add(column);
                        continue;
                    }
                    var allEmpty = true;
                    foreach (DataRow row in table.Rows)
                    {
                        var value = row[column];
                        // For example, a column holding only "" and "  " is dropped, a column with
                        // a single "x" is kept, and any non-string value also keeps the column.
                        if (value != null && value != DBNull.Value)
                        {
                            if (!(value is string) || !string.IsNullOrWhiteSpace(value as string))
                            {
                                allEmpty = false;
                                break;
                            }
                        }
                    }
                    if (allEmpty)
                    {
                        emptyColumns.Add(column);
                    }
                }
                // Columns are removed after the loop, because removing them while enumerating
                // table.Columns would throw.
                emptyColumns.ForEach(c => table.Columns.Remove(c));
            }

            // apply autotext and return
            LegacyDataTableMerger.Merge(table);
            // The table is merged even when it has no columns or rows.
            return table;
        }
    }
}
