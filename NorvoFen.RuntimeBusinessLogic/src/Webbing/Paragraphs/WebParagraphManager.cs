/*
 * Reads paragraphs, paragraph columns and their page items from the project's database and turns
 * each row into a loaded object. Every query goes through WebProject.DataQuerier, with a
 * DataCacheInformation that names the tables the query reads. List results are ordered by
 * OrderPosition and then by ID. The active-mode overloads either filter page items by their Active
 * flag, or keep only the paragraphs and columns that hold at least one active page item.
 * GetParagraphsForContainer builds on the page-and-area query to cut out the run of paragraphs
 * that share a container with a given paragraph.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Data.Caching;
using NorvoFen.RuntimeBase.Model;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Core;


namespace NorvoFen.RuntimeBusinessLogic.Webbing.Paragraphs
{
	/// <summary>
	/// Declares no fields of its own; every method reads through the WebProject passed to the base
	/// constructor.
	/// </summary>
	public sealed class WebParagraphManager : WebManagerBase
	{
		public WebParagraphManager(WebProject webProject)
			: base(webProject) { }

		/// <summary>
		/// Returns null without querying when the ID is zero or below. It also returns null when no
		/// row matches or when the loaded paragraph counts as null or empty, so callers need only
		/// one null check.
		/// </summary>
		public WebParagraph GetParagraphByID(int paragraphID)
		{
			if(paragraphID <= 0)
				return null;

			DataRow row = this.WebProject.DataQuerier.ExecuteRow(String.Format("SELECT * FROM [Paragraph] WHERE [ID]={0}", paragraphID), new DataCacheInformation("Paragraph"));
			if(row == null)
				return null;

			WebParagraph paragraph = new WebParagraph(this.WebProject);
			paragraph.Load(row);

			if(!paragraph.IsNullOrEmpty())
				return paragraph;
			else
				return null;
		}

		/// <summary>
		/// Follows the same rules as GetParagraphByID for one ParagraphColumn row: a non-positive
		/// ID, a missing row or an empty loaded column all give null.
		/// </summary>
		public WebParagraphColumn GetParagraphColumnByID(int paragraphColumnID)
		{
			if(paragraphColumnID <= 0)
				return null;

			DataRow row = this.WebProject.DataQuerier.ExecuteRow(String.Format("SELECT * FROM [ParagraphColumn] WHERE [ID]={0}", paragraphColumnID), new DataCacheInformation("ParagraphColumn"));
			if(row == null)
				return null;

			WebParagraphColumn paragraphColumn = new WebParagraphColumn(this.WebProject);
			paragraphColumn.Load(row);

			if(!paragraphColumn.IsNullOrEmpty())
				return paragraphColumn;
			else
				return null;
		}

		/// <summary>
		/// Lists a paragraph's page items as articles in Position, then ID, order. In Active mode
		/// only items whose Active flag is true are kept. Any other mode inserts an empty string,
		/// so every item is returned.
		/// </summary>
		public List<WebArticle> GetArticlesForParagraph(int paragraphID, ArticleActiveMode activeMode)
		{
			// The {0} slot receives either the Active condition or nothing. The paragraph ID still
			// goes in as the @ID parameter.
			DataTable table =
				this.WebProject.DataQuerier.ExecuteTable(String.Format(
				@"SELECT * 
				    FROM [PageItem] 
				    WHERE [ParagraphID]=@ID
                    {0}
				    ORDER BY [Position], [ID]",
				(activeMode == ArticleActiveMode.Active) ? "AND [Active]=$(true)" : String.Empty),
					this.WebProject.DataQuerier.CreateParameterCollection(
					this.WebProject.DataQuerier.CreateParameter("@ID", paragraphID)),
					new DataCacheInformation("PageItem"));

			// A null table gives a new empty list rather than null.
			if(table == null)
				return new List<WebArticle>();

			List<WebArticle> articles = new List<WebArticle>();
			// Each row is handed to ArticleManager.CreateAndLoad, and the results keep the query's
			// row order.
			articles.AddRange(table.Rows.Cast<DataRow>().Select<DataRow, WebArticle>(delegate(DataRow row) { return this.WebProject.ArticleManager.CreateAndLoad(row); }));
			return articles;
		}

		/// <summary>
		/// Runs the same query as GetArticlesForParagraph but keyed on ParagraphColumnID, so it
		/// returns only the items of one column.
		/// </summary>
		public List<WebArticle> GetArticlesForParagraphColumn(int paragraphColumnID, ArticleActiveMode activeMode)
		{
			DataTable table =
				this.WebProject.DataQuerier.ExecuteTable(String.Format(
				@"SELECT * 
    				FROM [PageItem] 
	    			WHERE [ParagraphColumnID]=@ID
                    {0}
		    		ORDER BY [Position], [ID]",
				(activeMode == ArticleActiveMode.Active) ? "AND [Active]=$(true)" : String.Empty),
					this.WebProject.DataQuerier.CreateParameterCollection(
					this.WebProject.DataQuerier.CreateParameter("@ID", paragraphColumnID)),
					new DataCacheInformation("PageItem"));

			if(table == null)
				return new List<WebArticle>();

			List<WebArticle> articles = new List<WebArticle>();
			articles.AddRange(table.Rows.Cast<DataRow>().Select<DataRow, WebArticle>(delegate(DataRow row) { return this.WebProject.ArticleManager.CreateAndLoad(row); }));
			return articles;
		}

		/// <summary>
		/// Counts the rows GetArticlesForParagraphColumn would return for the same arguments,
		/// applying the same Active filter but without loading any articles.
		/// </summary>
		public int CountArticlesForParagraphColumn(int paragraphColumnID, ArticleActiveMode activeMode)
		{
			return
				ConvertHelper.ToInt32(
				this.WebProject.DataQuerier.ExecuteValue(String.Format(
				@"SELECT COUNT(*)
    	        			FROM [PageItem] 
	    	        		WHERE [ParagraphColumnID]=@ID
                            {0}",
				    (activeMode == ArticleActiveMode.Active) ? "AND [Active]=$(true)" : String.Empty),
					this.WebProject.DataQuerier.CreateParameterCollection(
					this.WebProject.DataQuerier.CreateParameter("@ID", paragraphColumnID)),
					new DataCacheInformation("PageItem")));
		}

		/// <summary>
		/// Loads every column of one paragraph in OrderPosition order, with ID breaking ties. A
		/// paragraph with no columns gives an empty collection.
		/// </summary>
		public WebParagraphColumnCollection GetParagraphColumns(int paragraphID)
		{
			DataTable table =
				this.WebProject.DataQuerier.ExecuteTable(
				@"SELECT * 
				FROM [ParagraphColumn] 
				WHERE [ParagraphID]=@ID
				ORDER BY [OrderPosition], [ID]",
					this.WebProject.DataQuerier.CreateParameterCollection(
					this.WebProject.DataQuerier.CreateParameter("@ID", paragraphID)),
					new DataCacheInformation("ParagraphColumn"));

			if(table == null)
				return new WebParagraphColumnCollection();

			WebParagraphColumnCollection paragraphColumns = new WebParagraphColumnCollection();
			// Rows are loaded without the IsNullOrEmpty check used by GetParagraphColumnByID, so
			// each returned row yields exactly one column.
			foreach(DataRow row in table.Rows)
			{
				WebParagraphColumn paragraphColumn = new WebParagraphColumn(this.WebProject);
				paragraphColumn.Load(row);

				paragraphColumns.Add(paragraphColumn);
			}

			return paragraphColumns;
		}



		/// <summary>
		/// Reads every ParagraphColumn row in the table, across all paragraphs and pages.
		/// </summary>
		public WebParagraphColumnCollection GetParagraphColumns()
		{
			DataTable table =
				this.WebProject.DataQuerier.ExecuteTable(
				@"SELECT * 
				FROM [ParagraphColumn] 
				ORDER BY [OrderPosition], [ID]",
					new DataCacheInformation("ParagraphColumn"));

			if(table == null)
				return new WebParagraphColumnCollection();

			WebParagraphColumnCollection paragraphColumns = new WebParagraphColumnCollection();
			foreach(DataRow row in table.Rows)
			{
				WebParagraphColumn paragraphColumn = new WebParagraphColumn(this.WebProject);
				paragraphColumn.Load(row);

				paragraphColumns.Add(paragraphColumn);
			}

			return paragraphColumns;
		}

		/// <summary>
		/// Counts one paragraph's columns without loading them, using the same condition as
		/// GetParagraphColumns(paragraphID).
		/// </summary>
		public int CountParagraphColumns(int paragraphID)
		{
			return
				ConvertHelper.ToInt32(
				this.WebProject.DataQuerier.ExecuteValue(
				@"SELECT COUNT(* )
        				FROM [ParagraphColumn] 
		        		WHERE [ParagraphID]=@ID",
					this.WebProject.DataQuerier.CreateParameterCollection(
					this.WebProject.DataQuerier.CreateParameter("@ID", paragraphID)),
					new DataCacheInformation("ParagraphColumn")));
		}

		/// <summary>
		/// Counts the paragraphs on a page whose AreaName equals areaName exactly as passed.
		/// </summary>
		public int CountParagraphs(int pageID, string areaName)
		{
			return
				ConvertHelper.ToInt32(
				this.WebProject.DataQuerier.ExecuteValue(
				@"SELECT COUNT(* )
        				FROM [Paragraph] 
		        		WHERE [PageID]=@ID AND [AreaName]=@AreaName",
					this.WebProject.DataQuerier.CreateParameterCollection(
					this.WebProject.DataQuerier.CreateParameter("@ID", pageID),
					this.WebProject.DataQuerier.CreateParameter("@AreaName", areaName)),
					new DataCacheInformation("Paragraph")));
		}

		/// <summary>
		/// In All mode this delegates to the unfiltered overload. Any other mode keeps only columns
		/// that contain at least one active page item of the same paragraph. Example: paragraph 9
		/// has columns 5 and 6, and only column 6 has an item with Active true; the result is just
		/// column 6.
		/// </summary>
		public WebParagraphColumnCollection GetParagraphColumns(int paragraphID, ArticleActiveMode activeMode)
		{
			if(activeMode == ArticleActiveMode.All)
				return this.GetParagraphColumns(paragraphID);

			// paragraphID fills both {0} slots, which limits both the subquery's page items and
			// the columns themselves to that paragraph. The cache information names both tables
			// the query reads.
			DataTable table =
				this.WebProject.DataQuerier.ExecuteTable(String.Format(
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
		    		    ORDER BY [ParagraphColumn].[OrderPosition], [ParagraphColumn].[ID]",
				paragraphID),
					new DataCacheInformation("ParagraphColumn", "PageItem"));

			if(table == null)
				return new WebParagraphColumnCollection();

			WebParagraphColumnCollection paragraphColumns = new WebParagraphColumnCollection();
			foreach(DataRow row in table.Rows)
			{
				WebParagraphColumn paragraphColumn = new WebParagraphColumn(this.WebProject);
				paragraphColumn.Load(row);

				paragraphColumns.Add(paragraphColumn);
			}

			return paragraphColumns;
		}

		/// <summary>
		/// Returns every paragraph of a page, in any area, in OrderPosition, then ID, order.
		/// </summary>
		public WebParagraphCollection GetParagraphsForPage(int pageID)
		{
			DataTable table =
				this.WebProject.DataQuerier.ExecuteTable(
				@"SELECT * 
				FROM [Paragraph] 
				WHERE [PageID]=@ID
				ORDER BY [OrderPosition], [ID]",
					this.WebProject.DataQuerier.CreateParameterCollection(
					this.WebProject.DataQuerier.CreateParameter("@ID", pageID)),
					new DataCacheInformation("Paragraph"));

			if(table == null)
				return new WebParagraphCollection();

			WebParagraphCollection paragraphs = new WebParagraphCollection();
			foreach(DataRow row in table.Rows)
			{
				WebParagraph paragraph = new WebParagraph(this.WebProject);
				paragraph.Load(row);

				paragraphs.Add(paragraph);
			}
			return paragraphs;
		}

		/// <summary>
		/// Reads every paragraph in the table, with no page or area filter.
		/// </summary>
		public WebParagraphCollection GetParagraphs()
		{
			DataTable table =
				this.WebProject.DataQuerier.ExecuteTable(
				@"SELECT * 
				FROM [Paragraph] 
				ORDER BY [OrderPosition], [ID]",
					new DataCacheInformation("Paragraph"));

			if(table == null)
				return new WebParagraphCollection();

			WebParagraphCollection paragraphs = new WebParagraphCollection();
			foreach(DataRow row in table.Rows)
			{
				WebParagraph paragraph = new WebParagraph(this.WebProject);
				paragraph.Load(row);

				paragraphs.Add(paragraph);
			}
			return paragraphs;
		}


		/// <summary>
		/// Filters ParagraphColumn by its own PageID column rather than going through Paragraph.
		/// </summary>
		public WebParagraphColumnCollection GetParagraphColumnsForPage(int pageID)
		{
			DataTable table =
				this.WebProject.DataQuerier.ExecuteTable(
				@"SELECT * 
				FROM [ParagraphColumn] 
				WHERE [PageID]=@ID
				ORDER BY [OrderPosition], [ID]",
					this.WebProject.DataQuerier.CreateParameterCollection(
					this.WebProject.DataQuerier.CreateParameter("@ID", pageID)),
					new DataCacheInformation("ParagraphColumn"));

			if(table == null)
				return new WebParagraphColumnCollection();

			WebParagraphColumnCollection paragraphColumns = new WebParagraphColumnCollection();
			foreach(DataRow row in table.Rows)
			{
				WebParagraphColumn paragraphColumn = new WebParagraphColumn(this.WebProject);
				paragraphColumn.Load(row);

				paragraphColumns.Add(paragraphColumn);
			}
			return paragraphColumns;
		}

		/// <summary>
		/// Takes only the ID of the area's first paragraph. It uses the same OrderPosition, ID
		/// order as GetParagraphsForPageAndArea, so when the area has paragraphs the result is the
		/// first element of that list.
		/// </summary>
		public int GetFirstParagraphIDForPageAndArea(int pageID, string areaName)
		{
			return
				ConvertHelper.ToInt32(
				this.WebProject.DataQuerier.ExecuteValue(
				@"SELECT TOP 1 [ID]
    				FROM [Paragraph] 
	    			WHERE [PageID]=@ID
		    		AND [AreaName]=@AreaName
			    	ORDER BY [OrderPosition], [ID]",
					this.WebProject.DataQuerier.CreateParameterCollection(
					this.WebProject.DataQuerier.CreateParameter("@ID", pageID),
					this.WebProject.DataQuerier.CreateParameter("@AreaName", areaName)),
					new DataCacheInformation("Paragraph")));
		}

		/// <summary>
		/// This is the page-and-area list used by GetParagraphsForContainer and by the All case of
		/// the active-mode overload.
		/// </summary>
		public WebParagraphCollection GetParagraphsForPageAndArea(int pageID, string areaName)
		{
			DataTable table =
				this.WebProject.DataQuerier.ExecuteTable(
				@"SELECT * 
				FROM [Paragraph] 
				WHERE [PageID]=@ID
				AND [AreaName]=@AreaName
				ORDER BY [OrderPosition], [ID]",
					this.WebProject.DataQuerier.CreateParameterCollection(
					this.WebProject.DataQuerier.CreateParameter("@ID", pageID),
					this.WebProject.DataQuerier.CreateParameter("@AreaName", areaName)),
					new DataCacheInformation("Paragraph"));

			if(table == null)
				return new WebParagraphCollection();

			WebParagraphCollection paragraphs = new WebParagraphCollection();
			foreach(DataRow row in table.Rows)
			{
				WebParagraph paragraph = new WebParagraph(this.WebProject);
				paragraph.Load(row);

				paragraphs.Add(paragraph);
			}
			return paragraphs;
		}

		/// <summary>
		/// In All mode this returns the plain page-and-area list. Otherwise it keeps only the
		/// area's paragraphs that have at least one active page item on the same page.
		/// </summary>
		public WebParagraphCollection GetParagraphsForPageAndArea(int pageID, string areaName, ArticleActiveMode activeMode)
		{
			if(activeMode == ArticleActiveMode.All)
				return this.GetParagraphsForPageAndArea(pageID, areaName);

			// pageID fills both {0} slots, while areaName goes in as the @AreaName parameter.
			DataTable table =
				this.WebProject.DataQuerier.ExecuteTable(String.Format(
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
			    	    ORDER BY [Paragraph].[OrderPosition], [Paragraph].[ID]",
				pageID),
					this.WebProject.DataQuerier.CreateParameterCollection(
					this.WebProject.DataQuerier.CreateParameter("@AreaName", areaName)),
					new DataCacheInformation("Paragraph", "PageItem"));

			if(table == null)
				return new WebParagraphCollection();

			WebParagraphCollection paragraphs = new WebParagraphCollection();
			foreach(DataRow row in table.Rows)
			{
				WebParagraph paragraph = new WebParagraph(this.WebProject);
				paragraph.Load(row);

				paragraphs.Add(paragraph);
			}
			return paragraphs;
		}






		/// <summary>
		/// Finds the container holding the given paragraph among the paragraphs of its page and
		/// area. A container starts at a paragraph whose NewContainerStart is true and runs up to
		/// the paragraph before the next such start. Paragraphs before the first start flag form a
		/// container that begins at the area's first paragraph. For paragraphs A (start), B, C
		/// (start), D: passing B returns A and B, and passing C returns C and D.
		/// </summary>
		public IEnumerable<WebParagraph> GetParagraphsForContainer(WebParagraph paragraph)
		{
			// Container boundaries follow this list's OrderPosition, ID order.
			WebParagraphCollection paragraphsOfPage = GetParagraphsForPageAndArea(paragraph.PageID, paragraph.AreaName);

			int index = -1;
			for(int i=0; i<paragraphsOfPage.Count; i++)
			{
				if(paragraph.ID == paragraphsOfPage[i].ID)
				{
					index = i;
					break;
				}
			}
			// Throws when the paragraph's ID is not found in its own page and area, which also
			// covers an empty list. Past this point the list holds at least one element, so the
			// index accesses below stay in range.
			if(index == -1)
				throw new Exception("Absatz wurde nicht gefunden.");

			WebParagraph firstParagraph = null;
			if(index >= 0 && index < paragraphsOfPage.Count)
			{
				// The backward walk starts at the paragraph itself, so a paragraph flagged as a
				// start begins its own container. Only a value of true counts as a start.
				for(int i = index; i >= 0; i--)
				{
					var p = paragraphsOfPage[i];
					if(p.NewContainerStart == true)
					{
						firstParagraph = p;
						break;
					}
				}
			}
			// With no start flag at or before the index, the container begins with the area's
			// first paragraph.
			if(firstParagraph == null)
				firstParagraph = paragraphsOfPage[0];

			WebParagraph lastParagraph = null;
			if(index >= 0 && index < paragraphsOfPage.Count)
			{
				// The forward walk starts at the next paragraph; the paragraph just before the
				// next start flag closes the container.
				for(int i = index+1; i < paragraphsOfPage.Count; i++)
				{
					var p = paragraphsOfPage[i];
					if(p.NewContainerStart == true)
					{
						lastParagraph = paragraphsOfPage[i-1];
						break;
					}
				}
			}
			// With no later start flag, the container runs to the area's last paragraph.
			if(lastParagraph == null)
				lastParagraph = paragraphsOfPage[paragraphsOfPage.Count - 1];


			List<WebParagraph> paragraphs = new List<WebParagraph>();
			// A container of one paragraph is returned directly.
			if(firstParagraph.ID == lastParagraph.ID)
			{
				paragraphs.Add(firstParagraph);
			}
			else
			{
				bool startOn = false;
				// Copies the list from firstParagraph through lastParagraph inclusive, matching by
				// ID, so the result keeps the page-and-area order.
				foreach(var p in paragraphsOfPage)
				{
					if(startOn == false)
					{
						if(p.ID == firstParagraph.ID)
						{
							startOn = true;
							paragraphs.Add(p);
						}
					}
					else
					{
						if(p.ID == lastParagraph.ID)
						{
							paragraphs.Add(p);
							break;
						}
						else
						{
							paragraphs.Add(p);
						}
					}
				}
			}

			return paragraphs;
		}
	}
}
