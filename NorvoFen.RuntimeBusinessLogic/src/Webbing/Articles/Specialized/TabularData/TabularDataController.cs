/*
 * Reads and writes one table field stored flat in a StringObjectDictionary, where every key is the
 * field name plus "-td-" and a suffix. Table-level HTML attributes and the head flag, the row
 * count, the column count with each column's settings, and the cell values each have Get and Put
 * methods. Column and cell keys use one-based numbers, while the models carry zero-based indexes:
 * for example, row 2, column 3 is "-td-cellValue-2-3", and its models have indexes 1 and 2.
 * ReorderColumnContent uses old and new column positions to move the stored cell values in every
 * row. Matters tells whether a key belongs to this table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Specialized.TabularData
{
    public static class TabularDataController
    {
        #region Public Methods (12) 

        public static TabularDataModel GetTabularData(StringObjectDictionary values, string fieldName)
        {
            // No empty-string fallback is applied, so the HTML attribute strings keep whatever
            // ConvertHelper returns.
            return new TabularDataModel
            {
                HtmlAttributesTable = ConvertHelper.ToString(values[fieldName + "-td-htmlAttributesTable"]),
                HtmlAttributesHeadRow = ConvertHelper.ToString(values[fieldName + "-td-htmlAttributesHeadRow"]),
                HtmlAttributesHeadCells = ConvertHelper.ToString(values[fieldName + "-td-htmlAttributesHeadCells"]),
                HtmlAttributesEvenRows = ConvertHelper.ToString(values[fieldName + "-td-htmlAttributesEvenRows"]),
                HtmlAttributesOddRows = ConvertHelper.ToString(values[fieldName + "-td-htmlAttributesOddRows"]),
                HtmlAttributesCells = ConvertHelper.ToString(values[fieldName + "-td-htmlAttributesCells"]),
                ShowTableHead = ConvertHelper.ToBoolean(values[fieldName + "-td-showHead"]),
            };
        }

        public static TabularDataModel GetTabularDataDefaults(IEnumerable<StyleDefault> defaults)
        {
            // Default names have neither the field prefix nor the "-td-" part that stored value
            // keys have.
            var defaultsA = defaults.ToArray();
            return new TabularDataModel
            {
                HtmlAttributesTable = ConvertHelper.ToString(StyleDefaultHelper.GetDefault(defaultsA, "htmlAttributesTable")),
                HtmlAttributesHeadRow = ConvertHelper.ToString(StyleDefaultHelper.GetDefault(defaultsA, "htmlAttributesHeadRow")),
                HtmlAttributesHeadCells = ConvertHelper.ToString(StyleDefaultHelper.GetDefault(defaultsA, "htmlAttributesHeadCells")),
                HtmlAttributesEvenRows = ConvertHelper.ToString(StyleDefaultHelper.GetDefault(defaultsA, "htmlAttributesEvenRows")),
                HtmlAttributesOddRows = ConvertHelper.ToString(StyleDefaultHelper.GetDefault(defaultsA, "htmlAttributesOddRows")),
                HtmlAttributesCells = ConvertHelper.ToString(StyleDefaultHelper.GetDefault(defaultsA, "htmlAttributesCells")),
                ShowTableHead = ConvertHelper.ToBoolean(StyleDefaultHelper.GetDefault(defaultsA, "showHead")),
            };
        }

        public static TabularDataRowModel[] GetTabularDataRows(StringObjectDictionary values, string fieldName)
        {
            // Rows exist only through this count; for example, a count of 3 gives rows 0, 1 and 2,
            // and a count of zero or less gives none.
            var count = ConvertHelper.ToInt32(values[fieldName + "-td-rowCount"]);
            var list = new List<TabularDataRowModel>();
            for (var i = 0; i < count; i++)
            {
                list.Add(new TabularDataRowModel
                    {
                        Index = i,
                    });
            }

            return list.ToArray();
        }

        public static TabularDataColumnModel[] GetTabularDataColumns(StringObjectDictionary values, string fieldName)
        {
            var count = ConvertHelper.ToInt32(values[fieldName + "-td-columnCount"]);
            var list = new List<TabularDataColumnModel>();
            for (var i = 0; i < count; i++)
            {
                // Column index i reads the keys numbered i + 1; for example, index 0 reads
                // "-td-colName-1".
                list.Add(new TabularDataColumnModel
                    {
                        Index = i,
                        Name = ConvertHelper.ToString(values[fieldName + makeField("-td-colName-{0}", i + 1)]),
                        Type = ConvertHelper.ToString(values[fieldName + makeField("-td-colType-{0}", i + 1)]),
                        Width = ConvertHelper.ToInt32(values[fieldName + makeField("-td-colWidth-{0}", i + 1)]),
                        FixWidth = ConvertHelper.ToBoolean(values[fieldName + makeField("-td-colFixWidth-{0}", i + 1)]),
                        MultiLine = ConvertHelper.ToBoolean(values[fieldName + makeField("-td-colMultiLine-{0}", i + 1)]),
                        HtmlAttributes = ConvertHelper.ToString(values[fieldName + makeField("-td-colHtmlAttributes-{0}", i + 1)]),
                        RawListValues = ConvertHelper.ToString(values[fieldName + makeField("-td-colRawListValues-{0}", i + 1)]),
                    });
            }

            return list.ToArray();
        }

        public static void ReorderColumnContent(TabularDataColumnOldNewModel[] columns, StringObjectDictionary values, string fieldName)
        {
            var map = columns.GetColumnReorderMappingsOldToNewIndex();
            // If no column existed before, there are no cells to move and the store is left as it
            // is.
            if (map == null ||
                map.Count <= 0)
            {
                // nothing to do!
                return;
            }

            var rows = GetTabularDataRows(values, fieldName);
            foreach (var row in rows)
            {
                // Reads as many cells as the stored column count currently says.
                var cells = GetTabularDataCells(values, fieldName, row.Index).ToList();

                // Extends the row so it has at least one cell per column and reaches every
                // OldIndex, reading stored values beyond the current column count.
                var maxOldIndex = map.Max(m => m.OldIndex);
                // For example, with a stored count of 2, three columns and a largest OldIndex of
                // 3, the list grows to 4 cells by reading cell keys 3 and 4.
                while (cells.Count < columns.Length || cells.Count <= maxOldIndex)
                {
                    cells.Add(new TabularDataCellModel
                        {
                            Value = ConvertHelper.ToString(values[fieldName + makeField("-td-cellValue-{0}-{1}", row.Index + 1, cells.Count + 1)]),
                        });
                }

                // Every position starts as null, so any position no mapping fills, such as a new
                // column, is written back as null, and PutTabularDataCells removes its key.
                var newCells = new List<TabularDataCellModel>();
                while (newCells.Count < cells.Count)
                {
                    newCells.Add(null);
                }

                foreach (var m in map)
                {
                    // Each NewIndex must be below cells.Count or this assignment throws; if two
                    // mappings share a NewIndex, the later one wins.
                    newCells[m.NewIndex] = cells[m.OldIndex];
                }

                // Positions past the new columns stay null, so their stored keys are removed.
                PutTabularDataCells(values, fieldName, newCells, row.Index);
            }
        }

        /// <summary>
        /// Cell i of row r is read from the key "-td-cellValue-{r+1}-{i+1}".
        /// </summary>
        public static TabularDataCellModel[] GetTabularDataCells(StringObjectDictionary values, string fieldName, int rowIndex)
        {
            var count = ConvertHelper.ToInt32(values[fieldName + "-td-columnCount"]);
            var list = new List<TabularDataCellModel>();
            for (var i = 0; i < count; i++)
            {
                list.Add(new TabularDataCellModel()
                    {
                        Value = ConvertHelper.ToString(values[fieldName + makeField("-td-cellValue-{0}-{1}", rowIndex + 1, i + 1)]),
                    });
            }

            return list.ToArray();
        }

        public static void PutTabularData(StringObjectDictionary values, string fieldName, TabularDataModel model)
        {
            // Uses the same keys GetTabularData reads, so a write followed by a read gives the
            // same settings back.
            values[fieldName + "-td-htmlAttributesTable"] = model.HtmlAttributesTable;
            values[fieldName + "-td-htmlAttributesHeadRow"] = model.HtmlAttributesHeadRow;
            values[fieldName + "-td-htmlAttributesHeadCells"] = model.HtmlAttributesHeadCells;
            values[fieldName + "-td-htmlAttributesEvenRows"] = model.HtmlAttributesEvenRows;
            values[fieldName + "-td-htmlAttributesOddRows"] = model.HtmlAttributesOddRows;
            values[fieldName + "-td-htmlAttributesCells"] = model.HtmlAttributesCells;
            values[fieldName + "-td-showHead"] = model.ShowTableHead;
        }

        public static void PutTabularDataRows(StringObjectDictionary values, string fieldName, IEnumerable<TabularDataRowModel> model)
        {
            // Only the count is stored, because row models hold nothing but their position.
            int count = model.Count();
            values[fieldName + "-td-rowCount"] = count;
        }

        public static void PutTabularDataColumns(StringObjectDictionary values, string fieldName, IEnumerable<TabularDataColumnModel> model)
        {
            var columns = model.ToArray();
            // Settings stored for higher column numbers by an earlier, longer list are left in
            // place.
            values[fieldName + "-td-columnCount"] = columns.Length;

            // The key number comes from the column's position in the sequence, starting at 1, not
            // from column.Index.
            int i = 1;
            foreach (var column in columns)
            {
                values[fieldName + makeField("-td-colName-{0}", i)] = column.Name;
                values[fieldName + makeField("-td-colType-{0}", i)] = column.Type;
                values[fieldName + makeField("-td-colWidth-{0}", i)] = column.Width;
                values[fieldName + makeField("-td-colFixWidth-{0}", i)] = column.FixWidth;
                values[fieldName + makeField("-td-colMultiLine-{0}", i)] = column.MultiLine;
                values[fieldName + makeField("-td-colHtmlAttributes-{0}", i)] = column.HtmlAttributes;
                values[fieldName + makeField("-td-colRawListValues-{0}", i)] = column.RawListValues;

                i++;
            }
        }

        public static void PutTabularDataCells(StringObjectDictionary values, string fieldName, IEnumerable<TabularDataCellModel> model, int rowIndex)
        {
            var cells = model.ToArray();
            int i = 0;
            foreach (var cell in cells)
            {
                string key = fieldName + makeField("-td-cellValue-{0}-{1}", rowIndex + 1, i + 1);

                // A null or empty cell removes its key instead of storing an empty value, so a
                // missing key stands for an empty cell.
                if (string.IsNullOrEmpty(cell?.Value))
                {
                    values.Remove(key);
                }
                else
                {
                    values[key] = cell.Value;
                }
                i++;
            }
        }

        /// <summary>
        /// index2 defaults to 0, and string.Format ignores it when the format has only {0}.
        /// </summary>
        private static string makeField(string key, int index, int index2 = 0)
        {
            return string.Format(key, index, index2);
        }

        public static bool Matters(string fieldName, string key)
        {
            // Prefix test against fieldName + "-td-"; for example, field "t1" matches
            // "t1-td-rowCount" but not "t1-color".
            return ZetaLongPaths.ZlpExtensions.StartsWithNoCase(key, fieldName + "-td-");
        }

        #endregion Public Methods 
    }
}
