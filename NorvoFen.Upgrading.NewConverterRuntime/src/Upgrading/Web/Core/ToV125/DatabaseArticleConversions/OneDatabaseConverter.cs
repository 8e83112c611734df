using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using Ralvenor.VoyagerLibrary.Data;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Specialized.TabularData;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.Upgrading.NewConverterRuntime.Upgrading.Web.Core.ToV125.DatabaseArticleConversions.Legacy;

namespace NorvoFen.Upgrading.NewConverterRuntime.Upgrading.Web.Core.ToV125.DatabaseArticleConversions
{
    /// <summary>
    /// OneDatabaseConverter
    /// </summary>
    internal sealed class OneDatabaseConverter
    {
        private readonly WebProject _webProject;
        /// <summary>
        /// The style name and the value-field prefix are separate constants, even though both hold
        /// the same text.
        /// </summary>
        private const string TabularDataWidgetStyleName = @"zptabledata";
        private const string TabularDataWidgetStyleFieldName = @"zptabledata";

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="webProject"></param>
        [DebuggerStepThrough]
        public OneDatabaseConverter(WebProject webProject)
        {
            _webProject = webProject;
        }

        /// <summary>
        /// Convert
        /// </summary>
        /// <param name="legacyDatabase"></param>
        /// <param name="newArticle"></param>
        public void Convert(LegacyDatabaseArticleModel legacyDatabase, WebArticle newArticle)
        {
            // Article
            newArticle.StyleName = TabularDataWidgetStyleName;

            // fill table
            var oldTable = legacyDatabase.AsTable();

            // define columns
            var newColumnList = new List<TabularDataColumnModel>();
            var index = 0;
            // Column indexes follow the DataTable column order, which comes from the order the
            // names first appear.
            foreach (DataColumn column in oldTable.Columns)
            {
                newColumnList.Add(new TabularDataColumnModel
                {
                    Index = index++,
                    Type = hasAnyHtmlInColumn(oldTable, column)
                        ? TabularDataColumnType.Wysiwyg.ToString()
                        : TabularDataColumnType.Text.ToString(),
                    Name = column.ColumnName,
                });
            }
            // Columns must be written first, because every row's cells are written by position
            // against these columns.
            TabularDataController.PutTabularDataColumns(newArticle.Values, TabularDataWidgetStyleFieldName, newColumnList);

            // define rows
            var newRows = new List<TabularDataRowModel>();
            index = 0;
            foreach (DataRow row in oldTable.Rows)
            {
                // cells
                var cells = new List<TabularDataCellModel>();
                foreach (DataColumn column in oldTable.Columns)
                {
                    // Cells are added in column order, so cell i always belongs to column i.
                    cells.Add(new TabularDataCellModel
                    {
                        Value = row[column].ReadFieldString(),
                    });
                }

                // row
                newRows.Add(new TabularDataRowModel
                {
                    Index = index,
                });
                // Each row's cells are stored under that row's index before the row list itself is
                // written.
                TabularDataController.PutTabularDataCells(newArticle.Values, TabularDataWidgetStyleFieldName, cells, index);

                index++;
            }
            TabularDataController.PutTabularDataRows(newArticle.Values, TabularDataWidgetStyleFieldName, newRows);

            // store
            newArticle.Store(null);

            // from here we have to alter the pageitem type (normally we would recreate pageitem as it is a different class, however it is easier to simply change the type in the encapsulated type field as the current implementetion returns the right class according to type, only the row data being present), sigh...
            _webProject.DataQuerier.ExecuteTable($@"UPDATE [PageItem] SET [Type]=0 WHERE [ID]={newArticle.ID}");
        }

        /// <summary>
        /// hasAnyHtmlInColumn
        /// </summary>
        /// <param name="oldTable"></param>
        /// <param name="column"></param>
        /// <returns></returns>
        private static bool hasAnyHtmlInColumn(DataTable oldTable, DataColumn column)
        {
            // A column counts as HTML if any cell has a "<" with a ">" somewhere after it, so
            // "a<b>" counts and "a>b<" does not.
            foreach (DataRow row in oldTable.Rows)
            {
                var s = row[column].ReadFieldString();
                if (!string.IsNullOrWhiteSpace(s))
                {
                    var io1 = s.IndexOf(@"<", StringComparison.Ordinal);
                    var io2 = s.IndexOf(@">", StringComparison.Ordinal);
                    if (io1 >= 0 && io2 > io1)
                        return true;
                }
            }
            return false;
        }
    }
}
