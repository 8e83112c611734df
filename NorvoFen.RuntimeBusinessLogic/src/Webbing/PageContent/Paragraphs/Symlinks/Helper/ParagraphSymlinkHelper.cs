/*
 * Queries the Paragraph table for symlink links. A paragraph's TargetParagraphID names the
 * paragraph it points to, and a value of zero or less means it points nowhere. The methods answer
 * existence checks, ID lists and loaded paragraph lists, optionally limited to one page or
 * including the target itself, and resolve a paragraph to its effective target. Loaded rows go
 * through project.ParagraphManager.CreateAndLoad, and each query passes a DataCacheInformation
 * keyed "Paragraph".
 */
using System.Collections.Generic;
using System.Linq;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.Data;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Caching;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Symlinks.Helper
{

    public static class ParagraphSymlinkHelper
    {

        /// <summary>
        /// True when at least one paragraph anywhere in the project has the given ID as its
        /// TargetParagraphID.
        /// </summary>
        public static bool AreParagraphsPointingToParagraph(WebProject project, int ParagraphID)
        {
            return ConvertHelper.ToInt32(project.DataQuerier?.ExecuteValue($@"SELECT COUNT(*)
                           FROM [Paragraph]
                           WHERE [TargetParagraphID]={ParagraphID}", new DataCacheInformation("Paragraph"))) > 0;
        }

        /// <summary>
        /// With includeMyself, the target's own ID is placed first, followed by the pointing IDs in
        /// query order. Example: ID 7 pointed to by 12 and 15 gives [7, 12, 15], or [12, 15]
        /// without it.
        /// </summary>
        public static int[] GetParagraphIDsThatPointToParagraph(WebProject project, int ParagraphID, bool includeMyself)
        {
            System.Data.DataTable dt = project.DataQuerier?.ExecuteTable($@"SELECT [ID]
                    FROM [Paragraph]
                    WHERE [TargetParagraphID]={ParagraphID}", new DataCacheInformation("Paragraph"));
            List<int> result = includeMyself ? new List<int>(1) { ParagraphID } : new List<int>();
            if (dt != null)
            {
                result.AddRange(dt.Rows.Cast<System.Data.DataRow>().Select(row => DBHelper.ReadFieldInteger(row["ID"])));
            }

            return result.ToArray();
        }

        /// <summary>
        /// Same count as AreParagraphsPointingToParagraph, limited to rows on one page.
        /// </summary>
        public static bool HasAnyParagraphIDsThatPointToParagraphOnPage(WebProject project, int ParagraphID, int pageID)
        {
            return ConvertHelper.ToInt32(project.DataQuerier?.ExecuteValue($@"SELECT COUNT(*)
                    FROM [Paragraph]
                    WHERE [TargetParagraphID]={ParagraphID}
                    AND [PageID]={pageID}", new DataCacheInformation("Paragraph"))) > 0;
        }

        /// <summary>
        /// Loads the full symlink paragraphs on one page. No table gives an empty array.
        /// </summary>
        public static WebParagraph[] GetParagraphsThatPointToParagraphOnPage(WebProject project, int ParagraphID, int pageID)
        {
            System.Data.DataTable dt = project.DataQuerier?.ExecuteTable($@"SELECT *
                    FROM [Paragraph]
                    WHERE [TargetParagraphID]={ParagraphID}
                    AND [PageID]={pageID}", new DataCacheInformation("Paragraph"));
            List<WebParagraph> result = new List<WebParagraph>();
            if (dt != null)
            {
                var manager = project.ParagraphManager;
                result.AddRange(dt.Rows.Cast<System.Data.DataRow>().Select(row => manager.CreateAndLoad(row)));
            }

            return result.ToArray();
        }

        public static WebParagraph[] GetParagraphsThatPointToParagraph(WebParagraph Paragraph, bool includeMyself)
        {
            return GetParagraphsThatPointToParagraph(Paragraph.WebProject, Paragraph.ID, includeMyself);
        }

        /// <summary>
        /// Unlike the ID variant, includeMyself here appends an OR to the WHERE clause, so the
        /// target row arrives in query order rather than first. Example for ID 7: WHERE
        /// [TargetParagraphID]=7 OR [ID]=7.
        /// </summary>
        public static WebParagraph[] GetParagraphsThatPointToParagraph(WebProject project, int ParagraphID, bool includeMyself)
        {
            System.Data.DataTable dt = project.DataQuerier?.ExecuteTable($@"SELECT *
                    FROM [Paragraph]
                    WHERE [TargetParagraphID]={ParagraphID} " + (includeMyself ? $" OR [ID]={ParagraphID}" : string.Empty), new DataCacheInformation("Paragraph"));
            List<WebParagraph> result = new List<WebParagraph>();
            if (dt != null)
            {
                var manager = project.ParagraphManager;
                result.AddRange(dt.Rows.Cast<System.Data.DataRow>().Select(row => manager.CreateAndLoad(row)));
            }

            return result.ToArray();
        }

        /// <summary>
        /// A non-symlink resolves to the same instance without a lookup, and a symlink resolves to
        /// its target loaded by ID. Null is returned only when the resolved ID is zero or less,
        /// which means the paragraph has no target and its own ID is zero or less.
        /// </summary>
        public static WebParagraph GetEffectiveTargetParagraph(WebParagraph Paragraph)
        {
            var id = GetEffectiveTargetParagraphID(Paragraph);
            if (id <= 0)
            {
                return null;
            }

            if (id == Paragraph.ID)
            {
                return Paragraph;
            }

            return Paragraph.WebProject.ParagraphManager.GetParagraphByID(id);
        }

        /// <summary>
        /// Example: paragraph 12 with TargetParagraphID 7 gives 7. Paragraph 7 with
        /// TargetParagraphID 0 gives 7.
        /// </summary>
        internal static int GetEffectiveTargetParagraphID(WebParagraph Paragraph)
        {
            if (Paragraph.TargetParagraphID <= 0)
            {
                return Paragraph.ID;
            }
            return Paragraph.TargetParagraphID;
        }

    }
}
