/*
 * Reads article and database style definitions from the project's data querier on every call, one
 * query per request, each tagged with a DataCacheInformation that names the ArticleStyle or
 * DatabaseStyle table. WebStyleManager creates this provider for itself and sends its
 * provider-backed lookups through it while the database read path is selected. Under Bubble
 * lookup, a single-style search falls back to the next project in the bubble chain only when the
 * local row is missing, and the list methods union in that project's results. The next project
 * answers through its own StyleManager with the same lookup kind, so the search moves along the
 * chain until one level answers or GetNextWebProjectInBubbleChain returns null. Any other lookup
 * kind queries only the owning project.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Ralvenor.VoyagerLibrary.Logging;
using Ralvenor.VoyagerLibrary.Data.Caching;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Articles;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Databases;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Webbing.Styles;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Styles
{
	public partial class WebStyleManager
	{
		/// <summary>
		/// Holds no state apart from the back-reference. Every query goes through
		/// _manager.WebProject, so results come from the project that the owning manager is bound
		/// to.
		/// </summary>
		private sealed class ReadFromDatabaseProvider : IReadProvider
		{
			private readonly WebStyleManager _manager;
			public ReadFromDatabaseProvider(WebStyleManager manager)
			{
				this._manager = manager;
			}

			#region ArticleStyle functions
			/// <summary>
			/// A local row with this exact name wins, even if a project further along the chain
			/// defines the same name; the chain is consulted only on a miss. Returns null when
			/// neither this project nor, under Bubble, any later project has the name.
			/// </summary>
			public WebArticleStyle GetArticleStyleByName(string name, WebStyleLookupKind lookupKind)
			{
				DataRow row = this._manager.WebProject.DataQuerier.ExecuteRow(@"SELECT *
						FROM [ArticleStyle]
						WHERE [Name]=@Style",
				this._manager.WebProject.DataQuerier.CreateParameterCollection(
					this._manager.WebProject.DataQuerier.CreateParameter("@Style", name)),
				new DataCacheInformation("ArticleStyle"));
				if (row == null)
				{
					// Bubble passes the same name and kind to the next project's StyleManager,
					// which applies this same rule. A name that is missing at every level
					// therefore ends as null once there is no next project.
					if (lookupKind == WebStyleLookupKind.Bubble)
					{
						WebProject webProject = this._manager.WebProject.GetNextWebProjectInBubbleChain();
						if (webProject != null)
						{
							WebArticleStyle articleStyle = webProject.StyleManager.GetArticleStyleByName(name, lookupKind);
							if (articleStyle != null)
							{
								return articleStyle;
							}
						}
					}
					return null;
				}
				// A row found locally is loaded into a style bound to this manager's project.
				WebArticleStyle retval = new WebArticleStyle(this._manager.WebProject);
				retval.Load(row);
				return retval;
			}

			/// <summary>
			/// Works like the lookup by name, but keyed on metaInfo.ToString() against the
			/// PageItemMetaInfo column. A null metaInfo throws before any query runs.
			/// </summary>
			public WebArticleStyle GetArticleStyleByMetaInfo(PageItemMetaInfo metaInfo, WebStyleLookupKind lookupKind)
			{
				DataRow row = this._manager.WebProject.DataQuerier.ExecuteRow(@"SELECT *
						FROM [ArticleStyle]
						WHERE [PageItemMetaInfo]=@Style",
				this._manager.WebProject.DataQuerier.CreateParameterCollection(
					this._manager.WebProject.DataQuerier.CreateParameter("@Style", metaInfo.ToString())),
				new DataCacheInformation("ArticleStyle"));
				if (row == null)
				{
					if (lookupKind == WebStyleLookupKind.Bubble)
					{
						WebProject webProject = this._manager.WebProject.GetNextWebProjectInBubbleChain();
						if (webProject != null)
						{
							WebArticleStyle articleStyle = webProject.StyleManager.GetArticleStyleByMetaInfo(metaInfo, lookupKind);
							if (articleStyle != null)
							{
								return articleStyle;
							}
						}
					}
					return null;
				}
				WebArticleStyle retval = new WebArticleStyle(this._manager.WebProject);
				retval.Load(row);
				return retval;
			}

			/// <summary>
			/// Builds a sorted list of non-empty category names with no repeats. The SQL ORDER BY
			/// is lost once rows go into the HashSet, so the final List.Sort restores order using
			/// the default string comparer. addStandard is also passed down the chain, and the set
			/// keeps a single copy of the standard name. Example: local {B, A} plus next project
			/// {A, C}, with addStandard true, gives the standard name, A, B and C in sorted order.
			/// </summary>
			public string[] GetAllDistinctArticleStyleCategoryNames(bool addStandard, WebStyleLookupKind lookupKind)
			{
				HashSet<string> retval = new HashSet<string>();
				if (addStandard == true)
				{
					retval.Add(WebStyleManager.StandardCategoryName);
				}

				// NULL and empty category names are filtered out in SQL, so they never reach the
				// result.
				retval.UnionWith(WebObjectBase.LoadSimpleArrayFromTable<string>(this._manager.WebProject.DataQuerier.ExecuteTable(@"SELECT DISTINCT [CategoryName]
							FROM [ArticleStyle] 
							WHERE [CategoryName] IS NOT NULL AND [CategoryName]<>''
							ORDER BY [CategoryName]",
				new DataCacheInformation("ArticleStyle"))));

				if (lookupKind == WebStyleLookupKind.Bubble)
				{
					WebProject webProject = this._manager.WebProject.GetNextWebProjectInBubbleChain();
					if (webProject != null)
					{//Bubling to more generic widget style manager
						retval.UnionWith(webProject.StyleManager.GetAllDistinctArticleStyleCategoryNames(addStandard, lookupKind));
					}
				}

				List<string> list = retval.ToList();
				list.Sort();
				return list.ToArray();
			}

			/// <summary>
			/// Counts rows that match the name and have IsUserSelectable true; any count above zero
			/// answers true at once. A local row that exists but is not selectable does not stop
			/// the bubble. The next project is still asked, so a project further along the chain
			/// that marks the name selectable makes the answer true.
			/// </summary>
			public bool IsArticleStyleUserSelectable(string styleName, WebStyleLookupKind lookupKind)
			{
				int intResultYes = Convert.ToInt32(this._manager.WebProject.DataQuerier.ExecuteValue(@"SELECT COUNT(*)
						FROM [ArticleStyle]
						WHERE [Name]=@Style AND [IsUserSelectable]=$(true)",
				this._manager.WebProject.DataQuerier.CreateParameterCollection(
					this._manager.WebProject.DataQuerier.CreateParameter("@Style", styleName)),
				new DataCacheInformation("ArticleStyle")));
				bool retval = intResultYes > 0;
				if (retval == true)
				{
					return true;
				}


				if (lookupKind == WebStyleLookupKind.Bubble)
				{
					WebProject webProject = this._manager.WebProject.GetNextWebProjectInBubbleChain();
					// With no next project the && short-circuits to false without another call.
					return webProject != null && webProject.StyleManager.IsArticleStyleUserSelectable(styleName, lookupKind);
				}
				return false;
			}

			/// <summary>
			/// Calls this provider's own GetAllArticleStyles rather than the manager's, so this
			/// level is read from the database, while bubbled levels answer through their own
			/// managers. Only the names of styles whose TreatAsWidget is true are kept, and the set
			/// drops names repeated across levels. A null or empty style list yields an empty
			/// array.
			/// </summary>
			public string[] GetAllWidgetArticleStyleNamesThatCountAsWidgets(WebStyleVisibilityKind visibilityKind, WebStyleLookupKind lookupKind)
			{
				WebArticleStyle[] allArticleStyles = this.GetAllArticleStyles(visibilityKind, lookupKind);

				HashSet<string> retval = new HashSet<string>();
				if (allArticleStyles != null && allArticleStyles.Length > 0)
				{
					foreach (WebArticleStyle articleStyle in allArticleStyles)
					{
						if (articleStyle.TreatAsWidget == true)
						{
							retval.Add(articleStyle.Name);
						}
					}
				}

				return retval.ToArray();
			}

			/// <summary>
			/// There are two query shapes. All returns every row; any other visibility kind is cast
			/// to its integer value and matched against the Type column. The array's order is the
			/// HashSet's enumeration order, which the set type does not promise will match the SQL
			/// ORDER BY.
			/// </summary>
			public string[] GetAllArticleStyleNames(WebStyleVisibilityKind visibilityKind, WebStyleLookupKind lookupKind)
			{
				HashSet<string> retval;
				if (visibilityKind == WebStyleVisibilityKind.All)
				{
					retval = new HashSet<string>(WebObjectBase.LoadSimpleArrayFromTable<string>(this._manager.WebProject.DataQuerier.ExecuteTable(
							@"SELECT [Name]
								FROM [ArticleStyle]
								ORDER BY [OrderPosition], [Name]",
					this._manager.WebProject.DataQuerier.CreateParameterCollection(),
					new DataCacheInformation("ArticleStyle"))));
				}
				else
				{
					// Example: a kind whose enum value is 2 selects the rows with [Type]=2.
					retval = new HashSet<string>(WebObjectBase.LoadSimpleArrayFromTable<string>(this._manager.WebProject.DataQuerier.ExecuteTable(
							@"SELECT [Name]
								FROM [ArticleStyle]
								WHERE [Type]=@Type
								ORDER BY [OrderPosition], [Name]",
					this._manager.WebProject.DataQuerier.CreateParameterCollection(
						this._manager.WebProject.DataQuerier.CreateParameter("@Type", (int)visibilityKind)),
					new DataCacheInformation("ArticleStyle"))));
				}

				if (lookupKind == WebStyleLookupKind.Bubble)
				{
					WebProject webProject = this._manager.WebProject.GetNextWebProjectInBubbleChain();
					if (webProject != null)
					{//Bubling to more generic widget style manager
						// A name defined both here and further along the chain appears once in the
						// result.
						retval.UnionWith(webProject.StyleManager.GetAllArticleStyleNames(visibilityKind, lookupKind));
					}
				}

				return retval.ToArray();
			}

			/// <summary>
			/// Loads one new style object per row, bound to this project, and collects them in a
			/// HashSet. Whether a bubbled style that matches a local one is dropped depends on the
			/// equality that WebArticleStyle defines. A null table from the querier is treated as
			/// no rows.
			/// </summary>
			public WebArticleStyle[] GetAllArticleStyles(WebStyleVisibilityKind visibilityKind, WebStyleLookupKind lookupKind)
			{
				DataTable dataTable;
				if (visibilityKind == WebStyleVisibilityKind.All)
				{
					dataTable = this._manager.WebProject.DataQuerier.ExecuteTable(
						@"SELECT *
						FROM [ArticleStyle]
						ORDER BY [OrderPosition], [Name]",
					this._manager.WebProject.DataQuerier.CreateParameterCollection(),
					new DataCacheInformation("ArticleStyle"));
				}
				else
				{
					dataTable = this._manager.WebProject.DataQuerier.ExecuteTable(
						@"SELECT *
						FROM [ArticleStyle]
						WHERE [Type]=@Type
						ORDER BY [OrderPosition], [Name]",
					this._manager.WebProject.DataQuerier.CreateParameterCollection(
						this._manager.WebProject.DataQuerier.CreateParameter("@Type", (int)visibilityKind)),
					new DataCacheInformation("ArticleStyle"));
				}

				HashSet<WebArticleStyle> retval = new HashSet<WebArticleStyle>();

				if (dataTable != null)
				{
					WebArticleStyle webStyle;
					foreach (DataRow row in dataTable.Rows)
					{
						webStyle = new WebArticleStyle(this._manager.WebProject);
						webStyle.Load(row);
						retval.Add(webStyle);
					}
				}

				if (lookupKind == WebStyleLookupKind.Bubble)
				{
					WebProject webProject = this._manager.WebProject.GetNextWebProjectInBubbleChain();
					if (webProject != null)
					{//Bubling to more generic widget style manager
						// The next level's array already includes everything further along the
						// chain, so one union per level covers the whole chain.
						retval.UnionWith(webProject.StyleManager.GetAllArticleStyles(visibilityKind, lookupKind));
					}
				}

				return retval.ToArray();
			}
			#endregion

			#region DatabaseStyle functions
			/// <summary>
			/// Same algorithm as the article category list, run against the DatabaseStyle table and
			/// its cache tag.
			/// </summary>
			public string[] GetAllDistinctDatabaseStyleCategoryNames(bool addStandard, WebStyleLookupKind lookupKind)
			{
				HashSet<string> retval = new HashSet<string>();
				if (addStandard == true)
				{
					retval.Add(WebStyleManager.StandardCategoryName);
				}

				retval.UnionWith(WebObjectBase.LoadSimpleArrayFromTable<string>(this._manager.WebProject.DataQuerier.ExecuteTable(@"SELECT DISTINCT [CategoryName]
							FROM [DatabaseStyle] 
							WHERE [CategoryName] IS NOT NULL AND [CategoryName]<>''
							ORDER BY [CategoryName]",
				new DataCacheInformation("DatabaseStyle"))));

				if (lookupKind == WebStyleLookupKind.Bubble)
				{
					WebProject webProject = this._manager.WebProject.GetNextWebProjectInBubbleChain();
					if (webProject != null)
					{//Bubling to more generic widget style manager
						retval.UnionWith(webProject.StyleManager.GetAllDistinctDatabaseStyleCategoryNames(addStandard, lookupKind));
					}
				}

				List<string> list = retval.ToList();
				list.Sort();
				return list.ToArray();
			}

			/// <summary>
			/// Same rule as the article check. A local selectable row answers true at once;
			/// otherwise, under Bubble, the next project decides, and the end of the chain gives
			/// false.
			/// </summary>
			public bool IsDatabaseStyleUserSelectable(string styleName, WebStyleLookupKind lookupKind)
			{
				int intResultYes = Convert.ToInt32(this._manager.WebProject.DataQuerier.ExecuteValue(@"SELECT COUNT(*)
						FROM [DatabaseStyle]
						WHERE [Name]=@Style AND [IsUserSelectable]=$(true)",
				this._manager.WebProject.DataQuerier.CreateParameterCollection(
					this._manager.WebProject.DataQuerier.CreateParameter("@Style", styleName)),
				new DataCacheInformation("DatabaseStyle")));
				bool retval = intResultYes > 0;
				if (retval == true)
				{
					return true;
				}

				if (lookupKind == WebStyleLookupKind.Bubble)
				{
					WebProject webProject = this._manager.WebProject.GetNextWebProjectInBubbleChain();
					return webProject != null && webProject.StyleManager.IsDatabaseStyleUserSelectable(styleName, lookupKind);
				}
				return false;
			}

			/// <summary>
			/// A local row wins. On a miss under Bubble, the next project's StyleManager searches
			/// with the same kind, and null comes back when the chain ends without a match.
			/// </summary>
			public WebDatabaseStyle GetDatabaseStyleByName(string name, WebStyleLookupKind lookupKind)
			{
				DataRow row = this._manager.WebProject.DataQuerier.ExecuteRow(@"SELECT *
						FROM [DatabaseStyle]
						WHERE [Name]=@Style",
				this._manager.WebProject.DataQuerier.CreateParameterCollection(
					this._manager.WebProject.DataQuerier.CreateParameter("@Style", name)),
				new DataCacheInformation("DatabaseStyle"));
				if (row == null)
				{
					if (lookupKind == WebStyleLookupKind.Bubble)
					{
						WebProject webProject = this._manager.WebProject.GetNextWebProjectInBubbleChain();
						if (webProject != null)
						{
							WebDatabaseStyle retval = webProject.StyleManager.GetDatabaseStyleByName(name, lookupKind);
							if (retval != null)
							{
								return retval;
							}
						}
					}

					return null;
				}
				// The name retval2 is needed because retval is already declared in the nested
				// block above, and C# does not allow the same name to be reused in the enclosing
				// scope.
				WebDatabaseStyle retval2 = new WebDatabaseStyle(this._manager.WebProject);
				retval2.Load(row);
				return retval2;
			}

			/// <summary>
			/// Name list for database styles. All reads every row; other kinds filter the Type
			/// column on the kind's integer value; under Bubble, names from the chain merge in
			/// without repeats.
			/// </summary>
			public string[] GetAllDatabaseStyleNames(WebStyleVisibilityKind visibilityKind, WebStyleLookupKind lookupKind)
			{
				HashSet<string> retval;
				if (visibilityKind == WebStyleVisibilityKind.All)
				{
					retval = new HashSet<string>(WebObjectBase.LoadSimpleArrayFromTable<string>(this._manager.WebProject.DataQuerier.ExecuteTable(
						@"SELECT [Name]
								FROM [DatabaseStyle]
								ORDER BY [OrderPosition], [Name]",
					this._manager.WebProject.DataQuerier.CreateParameterCollection(),
					new DataCacheInformation("DatabaseStyle"))));
				}
				else
				{
					retval = new HashSet<string>(WebObjectBase.LoadSimpleArrayFromTable<string>(this._manager.WebProject.DataQuerier.ExecuteTable(
						@"SELECT [Name]
								FROM [DatabaseStyle]
								WHERE [Type]=@Type
								ORDER BY [OrderPosition], [Name]",
					this._manager.WebProject.DataQuerier.CreateParameterCollection(
						this._manager.WebProject.DataQuerier.CreateParameter("@Type", (int)visibilityKind)),
					new DataCacheInformation("DatabaseStyle"))));
				}

				if (lookupKind == WebStyleLookupKind.Bubble)
				{
					WebProject webProject = this._manager.WebProject.GetNextWebProjectInBubbleChain();
					if (webProject != null)
					{//Bubling to more generic widget style manager
						retval.UnionWith(webProject.StyleManager.GetAllDatabaseStyleNames(visibilityKind, lookupKind));
					}
				}

				return retval.ToArray();
			}

			/// <summary>
			/// Database counterpart of GetAllArticleStyles: one style object per row, bound to this
			/// project, then a union with the next project's styles under Bubble.
			/// </summary>
			public WebDatabaseStyle[] GetAllDatabaseStyles(WebStyleVisibilityKind visibilityKind, WebStyleLookupKind lookupKind)
			{
				DataTable dataTable;
				if (visibilityKind == WebStyleVisibilityKind.All)
				{
					dataTable = this._manager.WebProject.DataQuerier.ExecuteTable(
						@"SELECT *
						FROM [DatabaseStyle]
						ORDER BY [OrderPosition], [Name]",
					this._manager.WebProject.DataQuerier.CreateParameterCollection(),
					new DataCacheInformation("DatabaseStyle"));
				}
				else
				{
					dataTable = this._manager.WebProject.DataQuerier.ExecuteTable(
						@"SELECT *
						FROM [DatabaseStyle]
						WHERE [Type]=@Type
						ORDER BY [OrderPosition], [Name]",
					this._manager.WebProject.DataQuerier.CreateParameterCollection(
						this._manager.WebProject.DataQuerier.CreateParameter("@Type", (int)visibilityKind)),
					new DataCacheInformation("DatabaseStyle"));
				}

				HashSet<WebDatabaseStyle> retval = new HashSet<WebDatabaseStyle>();
				if (dataTable != null)
				{
					WebDatabaseStyle webStyle;
					foreach (DataRow row in dataTable.Rows)
					{
						webStyle = new WebDatabaseStyle(this._manager.WebProject);
						webStyle.Load(row);
						retval.Add(webStyle);
					}
				}

				if (lookupKind == WebStyleLookupKind.Bubble)
				{
					WebProject webProject = this._manager.WebProject.GetNextWebProjectInBubbleChain();
					if (webProject != null)
					{//Bubling to more generic widget style manager
						retval.UnionWith(webProject.StyleManager.GetAllDatabaseStyles(visibilityKind, lookupKind));
					}
				}

				return retval.ToArray();
			}
			#endregion
		}
	}
}
