/*
 * Finds the pages that hold paragraph columns that are symlinks to a given column, by querying the
 * ParagraphColumn table directly, with the result cached under that table name.
 */
using System.Collections.Generic;
using System.Linq;
using NorvoFen.Data;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Caching;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.Symlinks.Helper
{
    public static class PageParagraphColumnSymlinkHelper
    {
        public static int[] GetPageIDsWithContentThatPointToParagraphColumn(WebProject project, int ParagraphColumnID)
        {
            var table = project.DataQuerier?.ExecuteTable($@"SELECT [PageID]
                    FROM [ParagraphColumn]
                    WHERE [TargetParagraphColumnID]={ParagraphColumnID}", new DataCacheInformation("ParagraphColumn"));
            var list = new List<int>();

            // A project without a DataQuerier yields null here, and the method then returns an
            // empty array.
            if (table != null)
            {
                // One entry per matching row, so a page with two symlinks to the same column
                // appears twice.
                list.AddRange(from System.Data.DataRow row in table.Rows

                        select DBHelper.ReadFieldInteger(row["PageID"])
                        into integer
                        select integer
                    );
            }

            return list.ToArray();
        }
    }
}
