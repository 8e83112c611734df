/*
 * Returns the page IDs of all paragraphs whose TargetParagraphID equals the given paragraph ID, as
 * an int array read from the Paragraph table.
 */
using System.Collections.Generic;
using System.Linq;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.Data;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Caching;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Symlinks.Helper
{
    public static class PageParagraphSymlinkHelper
    {

        public static int[] GetPageIDsWithContentThatPointToParagraph(WebProject project, int ParagraphID)
        {
            System.Data.DataTable dt = project.DataQuerier?.ExecuteTable($@"SELECT [PageID]
                    FROM [Paragraph]
                    WHERE [TargetParagraphID]={ParagraphID}", new DataCacheInformation("Paragraph"));
            List<int> result = new List<int>();
            if (dt != null)
            {
                // There is one entry per matching paragraph row, so a page holding two symlinks to
                // the same paragraph appears twice. No table gives an empty array.
                result.AddRange(dt.Rows.Cast<System.Data.DataRow>().Select(row => DBHelper.ReadFieldInteger(row["PageID"])));
            }

            return result.ToArray();
        }

    }
}
