/*
 * Reads paragraphs, paragraph columns and page items through the project's DataQuerier and turns
 * each returned row into an object bound to the same WebProject. Every query names the tables it
 * reads in a DataCacheInformation. Most filters are passed as bound parameters; integer IDs in the
 * active-only queries are formatted straight into the SQL. Single-row lookups return null when
 * there is no match. List lookups return an empty collection rather than null when the querier
 * yields no table. The overloads that take a PageItemRetrieveActiveMode either add an Active
 * filter or fall back to the unfiltered overload, and each list is sorted by position and then by
 * ID.
 */
using System.Data;
using System.Data.Common;
using System.Linq;
using NorvoFen.LegacyRuntimeBase.Model;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Base;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Common;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using Ralvenor.VoyagerLibrary.Data.Base;
using Ralvenor.VoyagerLibrary.Data.Caching;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Data;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Paragraphs
{
    public sealed class WebParagraphManager : WebManagerBase
    {
        /// <summary>
        /// All lookups use the WebProject passed to the base class, which supplies the DataQuerier
        /// and the PageItemManager.
        /// </summary>
        public WebParagraphManager(WebProject webProject)
            : base(webProject)
        {
        }

        public WebParagraph GetParagraphByID(int paragraphID)
        {
            // IDs of zero or below return null straight away and never reach the database.
            if (paragraphID <= 0)
                return null;

            // The ID is an int, so formatting it into the SQL only ever produces digits.
            DataRow row = WebProject.DataQuerier.ExecuteRow(string.Format("SELECT * FROM [Paragraph] WHERE [ID]={0}", paragraphID)
                , new DataCacheInformation("Paragraph"));

			if (row == null)
				return null;

			WebParagraph paragraph = new WebParagraph(WebProject);
			paragraph.Load(row);

			// A row that loads into an object EmptyHelper reports as null or empty is treated like
			// a missing row and gives null.
			return !EmptyHelper.IsNullOrEmpty(paragraph) ? paragraph : null;
		}
		public WebParagraphColumn GetParagraphColumnByID(int paragraphColumnID)
		{
			// This follows the same steps as GetParagraphByID: no query for IDs of zero or below,
			// and null for a missing row or an empty object.
			if (paragraphColumnID <= 0)
				return null;

            DataRow row = WebProject.DataQuerier.ExecuteRow(string.Format("SELECT * FROM [ParagraphColumn] WHERE [ID]={0}", paragraphColumnID)
                , new DataCacheInformation("ParagraphColumn"));

			if (row == null)
				return null;

			WebParagraphColumn paragraphColumn = new WebParagraphColumn(WebProject);
			paragraphColumn.Load(row);

			return !EmptyHelper.IsNullOrEmpty(paragraphColumn) ? paragraphColumn : null;
		}
		public WebPageItemCollection GetPageItemsForParagraph(int paragraphID, PageItemRetrieveActiveMode retrieveActiveMode)
		{
			// The active filter is spliced in only for OnlyActive; every other mode leaves the
			// placeholder empty and returns all items. ID breaks ties between equal Position
			// values, so the order is stable.
			DataTable table = WebProject.DataQuerier.ExecuteTable(string.Format(
				@"SELECT * 
				    FROM [PageItem] 
				    WHERE [ParagraphID]=@ID
                    {0}
				    ORDER BY [Position], [ID]"
                , retrieveActiveMode == PageItemRetrieveActiveMode.OnlyActive ? "AND [Active]=$(true)" : string.Empty)
			    , WebProject.DataQuerier.CreateParameterCollection(WebProject.DataQuerier.CreateParameter("@ID", paragraphID))
			    , new DataCacheInformation("PageItem"));

			// The caller always gets a collection, even when the querier returns no table.
			if (table == null)
				return new WebPageItemCollection();

			var collection  = new WebPageItemCollection();
			// Each row is built by PageItemManager.CreateAndLoad rather than a fixed type, so the
			// factory chooses the concrete page item for every row.
			collection.AddRange(table.Rows.Cast<DataRow>().Select(row => WebProject.PageItemManager.CreateAndLoad(row)));

			return collection;
		}

		public WebPageItemCollection GetPageItemsForParagraphColumn(int paragraphColumnID, PageItemRetrieveActiveMode retrieveActiveMode)
		{
			// This matches GetPageItemsForParagraph but filters on the column link instead of the
			// paragraph link.
			DataTable table = WebProject.DataQuerier.ExecuteTable(string.Format(
				@"SELECT * 
    				FROM [PageItem] 
	    			WHERE [ParagraphColumnID]=@ID
                    {0}
		    		ORDER BY [Position], [ID]"
                , retrieveActiveMode == PageItemRetrieveActiveMode.OnlyActive ? "AND [Active]=$(true)" : string.Empty)
			    , WebProject.DataQuerier.CreateParameterCollection(WebProject.DataQuerier.CreateParameter("@ID", paragraphColumnID))
			    , new DataCacheInformation("PageItem"));

			if (table == null)
				return new WebPageItemCollection();
			
			var collection = new WebPageItemCollection();
			collection.AddRange(table.Rows.Cast<DataRow>().Select(row => WebProject.PageItemManager.CreateAndLoad(row)));

			return collection;
		}

        public int CountPageItemsForParagraphColumn(int paragraphColumnID, PageItemRetrieveActiveMode retrieveActiveMode)
        {
            // This uses the same WHERE clause as GetPageItemsForParagraphColumn, so for the same
            // mode the count matches the number of items that method returns.
            return ConvertHelper.ToInt32(WebProject.DataQuerier.ExecuteValue(string.Format(
                @"SELECT COUNT(*)
    		            FROM [PageItem] 
	    		            WHERE [ParagraphColumnID]=@ID
                            {0}"
                , retrieveActiveMode == PageItemRetrieveActiveMode.OnlyActive ? "AND [Active]=$(true)" : string.Empty)
                , WebProject.DataQuerier.CreateParameterCollection(WebProject.DataQuerier.CreateParameter("@ID", paragraphColumnID))
                , new DataCacheInformation("PageItem")));
        }

		public WebParagraphColumnCollection GetParagraphColumns(int paragraphID)
		{
			// Columns are ordered by OrderPosition, whereas page items use Position; ID is the
			// tiebreaker in both.
			DataTable table = WebProject.DataQuerier.ExecuteTable(
				@"SELECT * 
				FROM [ParagraphColumn] 
				WHERE [ParagraphID]=@ID
				ORDER BY [OrderPosition], [ID]"
                , WebProject.DataQuerier.CreateParameterCollection(WebProject.DataQuerier.CreateParameter("@ID", paragraphID))
			    , new DataCacheInformation("ParagraphColumn"));

			if (table == null)
				return new WebParagraphColumnCollection();

			WebParagraphColumnCollection collection = new WebParagraphColumnCollection();
			foreach (DataRow row in table.Rows)
			{
				WebParagraphColumn paragraphColumn = new WebParagraphColumn(WebProject);
				paragraphColumn.Load(row);

				collection.Add(paragraphColumn);
			}

			return collection;
		}

        /// <summary>
        /// With no WHERE clause this loads every row of the ParagraphColumn table.
        /// </summary>
        public WebParagraphColumnCollection GetParagraphColumns()
        {
            DataTable table = WebProject.DataQuerier.ExecuteTable(
                @"SELECT * 
				FROM [ParagraphColumn] 
				ORDER BY [OrderPosition], [ID]",
                new DataCacheInformation("ParagraphColumn"));

            if (table == null)
                return new WebParagraphColumnCollection();

            WebParagraphColumnCollection collection = new WebParagraphColumnCollection();
            foreach (DataRow row in table.Rows)
            {
                WebParagraphColumn paragraphColumn = new WebParagraphColumn(WebProject);
                paragraphColumn.Load(row);

                collection.Add(paragraphColumn);
            }

            return collection;
        }

        public int CountParagraphColumns(int paragraphID)
        {
            // The scalar result goes through ConvertHelper.ToInt32 before it is returned.
            return ConvertHelper.ToInt32(WebProject.DataQuerier.ExecuteValue(
                @"SELECT COUNT(* )
        			FROM [ParagraphColumn] 
		        	WHERE [ParagraphID]=@ID"
                , WebProject.DataQuerier.CreateParameterCollection(WebProject.DataQuerier.CreateParameter("@ID", paragraphID))
                , new DataCacheInformation("ParagraphColumn")));
        }

        public int CountParagraphs(int pageID, string areaName)
        {
            // Both the page ID and the area name are bound parameters, so an area name is sent as
            // a value and not as SQL text.
            return ConvertHelper.ToInt32(WebProject.DataQuerier.ExecuteValue(
                @"SELECT COUNT(* )
        			FROM [Paragraph] 
		        	WHERE [PageID]=@ID AND [AreaName]=@AreaName"
                , WebProject.DataQuerier.CreateParameterCollection(WebProject.DataQuerier.CreateParameter("@ID", pageID), WebProject.DataQuerier.CreateParameter("@AreaName", areaName))
                , new DataCacheInformation("Paragraph")));
        }

        public WebParagraphColumnCollection GetParagraphColumns(int paragraphID, PageItemRetrieveActiveMode retrieveActiveMode)
        {
            // ActiveAndInactive needs no filter, so it reuses the plain overload, and that
            // overload runs no page item subquery.
            if (retrieveActiveMode == PageItemRetrieveActiveMode.ActiveAndInactive)
                return GetParagraphColumns(paragraphID);

            // Any other mode keeps only columns that hold at least one active page item of this
            // paragraph. For example, if paragraph 7 has columns 1 and 2 and column 2 has only
            // inactive items, only column 1 is returned. A column with no items at all is left out
            // too. The ID is formatted in twice, and both tables are named for the cache.
            DataTable table = WebProject.DataQuerier.ExecuteTable(string.Format(
                @"SELECT [ParagraphColumn].* 
    			    FROM [ParagraphColumn] 
                    WHERE [ParagraphColumn].[ID] IN
                    (
                        SELECT [PageItem].[ParagraphColumnID] 
                        FROM [PageItem]
                        WHERE [PageItem].[Active]=$(true) 
	    			    AND [PageItem].[ParagraphID]={0}
                    )
	    			AND [ParagraphColumn].[ParagraphID]={0}
		    		ORDER BY [ParagraphColumn].[OrderPosition], [ParagraphColumn].[ID]", paragraphID)
                    , new DataCacheInformation("ParagraphColumn", "PageItem"));

            if (table == null)
                return new WebParagraphColumnCollection();

            WebParagraphColumnCollection collection = new WebParagraphColumnCollection();
            foreach (DataRow row in table.Rows)
            {
                WebParagraphColumn paragraphColumn = new WebParagraphColumn(WebProject);
                paragraphColumn.Load(row);

                collection.Add(paragraphColumn);
            }

            return collection;
        }
        
        /// <summary>
        /// Returns all paragraphs of one page across every area, ordered by OrderPosition and then
        /// ID.
        /// </summary>
        public WebParagraphCollection GetParagraphsForPage(int pageID)
		{
			DataTable table = WebProject.DataQuerier.ExecuteTable(
				@"SELECT * 
				FROM [Paragraph] 
				WHERE [PageID]=@ID
				ORDER BY [OrderPosition], [ID]"
                , WebProject.DataQuerier.CreateParameterCollection(WebProject.DataQuerier.CreateParameter("@ID", pageID))
			    , new DataCacheInformation("Paragraph"));

			if (table == null)
				return new WebParagraphCollection();

			WebParagraphCollection collection = new WebParagraphCollection();
			foreach (DataRow row in table.Rows)
			{
				WebParagraph paragraph = new WebParagraph(WebProject);
				paragraph.Load(row);

				collection.Add(paragraph);
			}

			return collection;
		}

        /// <summary>
        /// With no WHERE clause this loads every paragraph in the table.
        /// </summary>
        public WebParagraphCollection GetParagraphs()
        {
            DataTable table = WebProject.DataQuerier.ExecuteTable(
                @"SELECT * 
				FROM [Paragraph] 
				ORDER BY [OrderPosition], [ID]"
                , new DataCacheInformation("Paragraph"));

            if (table == null)
                return new WebParagraphCollection();

            WebParagraphCollection collection = new WebParagraphCollection();
            foreach (DataRow row in table.Rows)
            {
                WebParagraph paragraph = new WebParagraph(WebProject);
                paragraph.Load(row);

                collection.Add(paragraph);
            }

            return collection;
        }

        /// <summary>
        /// Filters ParagraphColumn on its own PageID column, so it does not go through the page's
        /// paragraphs.
        /// </summary>
        public WebParagraphColumnCollection GetParagraphColumnsForPage(int pageID)
		{
			DataTable table = WebProject.DataQuerier.ExecuteTable(
				@"SELECT * 
				FROM [ParagraphColumn] 
				WHERE [PageID]=@ID
				ORDER BY [OrderPosition], [ID]"
                , WebProject.DataQuerier.CreateParameterCollection(WebProject.DataQuerier.CreateParameter("@ID", pageID))
			    , new DataCacheInformation("ParagraphColumn"));

			if (table == null)
				return new WebParagraphColumnCollection();

			WebParagraphColumnCollection collection = new WebParagraphColumnCollection();
			foreach (DataRow row in table.Rows)
			{
				WebParagraphColumn paragraphColumn = new WebParagraphColumn(WebProject);
				paragraphColumn.Load(row);

				collection.Add(paragraphColumn);
			}

			return collection;
		}

		public WebParagraphCollection GetParagraphsForPageAndArea(int pageID, string areaName)
		{
			// This is the unfiltered form, which the mode-aware overload calls for
			// ActiveAndInactive.
			DataTable table = WebProject.DataQuerier.ExecuteTable(
				@"SELECT * 
				FROM [Paragraph] 
				WHERE [PageID]=@ID
				AND [AreaName]=@AreaName
				ORDER BY [OrderPosition], [ID]"
                , WebProject.DataQuerier.CreateParameterCollection(WebProject.DataQuerier.CreateParameter("@ID", pageID), 
                WebProject.DataQuerier.CreateParameter("@AreaName", areaName))
			    , new DataCacheInformation("Paragraph"));

			if (table == null)
				return new WebParagraphCollection();
			
			WebParagraphCollection collection = new WebParagraphCollection();
			foreach (DataRow row in table.Rows)
			{
				WebParagraph paragraph = new WebParagraph(WebProject);
				paragraph.Load(row);

				collection.Add(paragraph);
			}

			return collection;
		}

        public WebParagraphCollection GetParagraphsForPageAndArea(int pageID, string areaName, PageItemRetrieveActiveMode retrieveActiveMode)
        {
            // ActiveAndInactive returns every paragraph in the area whether or not it holds page
            // items.
            if (retrieveActiveMode == PageItemRetrieveActiveMode.ActiveAndInactive)
                return GetParagraphsForPageAndArea(pageID, areaName);

            // Keeps only paragraphs in the area that have at least one active page item on the
            // same page. A paragraph whose items are all inactive, or that has none, is dropped.
            // The page ID is formatted in, while the area name stays a bound parameter.
            DataTable table = WebProject.DataQuerier.ExecuteTable(string.Format(
                @"SELECT [Paragraph].* 
    				FROM [Paragraph] 
                    WHERE [Paragraph].[ID] IN
                    (
                        SELECT [PageItem].[ParagraphID]
                        FROM [PageItem]
                        WHERE [PageItem].[Active]=$(true) 
                        AND [PageItem].[PageID] = {0}
                    )
	    			AND [Paragraph].[PageID]={0}
		    		AND [Paragraph].[AreaName]=@AreaName
			    	ORDER BY [Paragraph].[OrderPosition], [Paragraph].[ID]", pageID)
                    , WebProject.DataQuerier.CreateParameterCollection(WebProject.DataQuerier.CreateParameter("@AreaName", areaName))
                    , new DataCacheInformation("Paragraph", "PageItem"));

            if (table == null)
                return new WebParagraphCollection();

            WebParagraphCollection collection = new WebParagraphCollection();
            foreach (DataRow row in table.Rows)
            {
                WebParagraph paragraph = new WebParagraph(WebProject);
                paragraph.Load(row);

                collection.Add(paragraph);
            }

            return collection;
        }
    }
}
