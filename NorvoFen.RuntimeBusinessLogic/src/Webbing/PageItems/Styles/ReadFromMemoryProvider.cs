/*
 * Answers style lookups for a WebStyleManager from the article and database style sets it holds in
 * memory, through the nested read interface. Each method takes the manager's _cacheLock, asks the
 * manager for the set that matches the lookup kind, and filters it by name, meta info, visibility,
 * widget flag or child category. Name lookups return the first match or null. List methods gather
 * results into a HashSet inside the lock and turn it into a new array, sorting only the category
 * lists. The article and database halves follow the same steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ralvenor.VoyagerLibrary.Logging;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Articles;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Databases;
using NorvoFen.RuntimeBusinessLogic.Webbing.Styles;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Styles
{
	public partial class WebStyleManager
	{
		/// <summary>
		/// Answers from the manager's in-memory sets; bubbling comes only from the merged set, not
		/// from walking the chain.
		/// </summary>
		private sealed class ReadFromMemoryProvider : IReadProvider
		{
			/// <summary>
			/// The provider keeps no state of its own; every call reads the manager's sets through
			/// this reference.
			/// </summary>
			private readonly WebStyleManager _manager;
			public ReadFromMemoryProvider(WebStyleManager manager)
			{
				this._manager = manager;
			}

			#region ArticleStyle functions
			public WebArticleStyle GetArticleStyleByName(string name, WebStyleLookupKind lookupKind)
			{
				// The lock is held while the set is enumerated, so any writer that also takes
				// _cacheLock cannot change the set during the search.
				lock (this._manager._cacheLock)
				{
					// Name matching here ignores case, whereas the database provider leaves that
					// to the database collation.
					WebArticleStyle retval = this._manager.getLookupArticleStyleSet(lookupKind).FirstOrDefault(item => string.Compare(item.Name, name, StringComparison.OrdinalIgnoreCase) == 0);
					// Null when no style matches; asking for "HEADER" finds a style named
					// "Header".
					return retval;
				}
			}

			public WebArticleStyle GetArticleStyleByMetaInfo(PageItemMetaInfo metaInfo, WebStyleLookupKind lookupKind)
			{
				lock (this._manager._cacheLock)
				{
					// Compares with ==, which is reference equality unless PageItemMetaInfo
					// overloads it.
					WebArticleStyle retval = this._manager.getLookupArticleStyleSet(lookupKind).FirstOrDefault(item => item.PageItemMetaInfo == metaInfo);
					// Null when no style's meta info compares equal to the argument.
					return retval;
				}
			}

			/// <summary>
			/// Uses ChildCategoryInternalName; like the database provider it adds the standard
			/// category on request and sorts the result.
			/// </summary>
			public string[] GetAllDistinctArticleStyleCategoryNames(bool addStandard, WebStyleLookupKind lookupKind)
			{
				// The HashSet merges duplicates, so two styles with child category "news" give one
				// entry, and a style whose category equals the standard name adds nothing new.
				HashSet<string> retval = new HashSet<string>();
				if (addStandard == true)
				{
					// Added before the lock is taken, because it reads no cached set.
					retval.Add(WebStyleManager.StandardCategoryName);
				}
				lock (this._manager._cacheLock)
				{
					foreach (WebArticleStyle articleStyle in this._manager.getLookupArticleStyleSet(lookupKind))
					{
						// Styles with a null or empty category are skipped, so the list never
						// holds a blank name.
						if (string.IsNullOrEmpty(articleStyle.ChildCategoryInternalName) == false)
						{
							retval.Add(articleStyle.ChildCategoryInternalName);
						}
					}
				}
				// Sorting happens after the lock is released, using the default string comparer;
				// {"Standard", "Alpha"} becomes ["Alpha", "Standard"].
				return retval.OrderBy(name => name).ToArray();
			}

			/// <summary>
			/// True only if one style both matches the name ignoring case and is user-selectable.
			/// </summary>
			public bool IsArticleStyleUserSelectable(string name, WebStyleLookupKind lookupKind)
			{
				lock (this._manager._cacheLock)
				{
					// Any single style that passes both tests gives true. If "Foo" is not
					// selectable but "foo" is, the result is still true.
					return this._manager.getLookupArticleStyleSet(lookupKind).FirstOrDefault(item => item.IsUserSelectable == true && string.Compare(item.Name, name, StringComparison.OrdinalIgnoreCase) == 0) != null;
				}
			}

			public string[] GetAllArticleStyleNames(WebStyleVisibilityKind visibilityKind, WebStyleLookupKind lookupKind)
			{
				HashSet<string> retval = new HashSet<string>();
				lock (this._manager._cacheLock)
				{
					foreach (WebArticleStyle articleStyle in this._manager.getLookupArticleStyleSet(lookupKind))
					{
						// Filters on the loaded VisibilityKind property rather than the Type
						// column, with All letting every style through.
						if (visibilityKind == WebStyleVisibilityKind.All || articleStyle.VisibilityKind == visibilityKind)
						{
							// The set compares case-sensitively, unlike the name lookups, so
							// "Header" and "header" both appear if both exist.
							retval.Add(articleStyle.Name);
						}
					}
				}
				// The order of the array follows the HashSet and is not specified.
				return retval.ToArray();
			}

			public string[] GetAllWidgetArticleStyleNamesThatCountAsWidgets(WebStyleVisibilityKind visibilityKind, WebStyleLookupKind lookupKind)
			{
				HashSet<string> retval = new HashSet<string>();
				lock (this._manager._cacheLock)
				{
					foreach (WebArticleStyle articleStyle in this._manager.getLookupArticleStyleSet(lookupKind))
					{
						if (visibilityKind == WebStyleVisibilityKind.All || articleStyle.VisibilityKind == visibilityKind)
						{
							// Both filters must pass: with visibilityKind All, a style whose
							// TreatAsWidget is false is still left out.
							if (articleStyle.TreatAsWidget == true)
							{
								retval.Add(articleStyle.Name);
							}
						}
					}
				}
				return retval.ToArray();
			}

			public WebArticleStyle[] GetAllArticleStyles(WebStyleVisibilityKind visibilityKind, WebStyleLookupKind lookupKind)
			{
				// Duplicates are removed by the style type's own equality, which is reference
				// equality unless the type overrides it.
				HashSet<WebArticleStyle> retval = new HashSet<WebArticleStyle>();
				lock (this._manager._cacheLock)
				{
					foreach (WebArticleStyle articleStyle in this._manager.getLookupArticleStyleSet(lookupKind))
					{
						if (visibilityKind == WebStyleVisibilityKind.All || articleStyle.VisibilityKind == visibilityKind)
						{
							retval.Add(articleStyle);
						}
					}
				}
				// The order of the array is not specified.
				return retval.ToArray();
			}
			#endregion

			#region DatabaseStyle functions
			/// <summary>
			/// Adds the standard category on request and sorts, as the article version does.
			/// </summary>
			public string[] GetAllDistinctDatabaseStyleCategoryNames(bool addStandard, WebStyleLookupKind lookupKind)
			{
				HashSet<string> retval = new HashSet<string>();
				if (addStandard == true)
				{
					retval.Add(WebStyleManager.StandardCategoryName);
				}
				lock (this._manager._cacheLock)
				{
					// The same steps as the article version, run over the manager's database style
					// set for this lookup kind.
					foreach (WebDatabaseStyle databaseStyle in this._manager.GetLookupDatabaseStyleSet(lookupKind))
					{
						if (string.IsNullOrEmpty(databaseStyle.ChildCategoryInternalName) == false)
						{
							retval.Add(databaseStyle.ChildCategoryInternalName);
						}
					}
				}

				// Sorted outside the lock with the default string comparer, the same as the
				// article categories.
				return retval.OrderBy(name => name).ToArray();
			}

			public bool IsDatabaseStyleUserSelectable(string name, WebStyleLookupKind lookupKind)
			{
				lock (this._manager._cacheLock)
				{
					// Same rule as the article check: any style matching the name, ignoring case,
					// that is selectable makes the result true.
					return this._manager.GetLookupDatabaseStyleSet(lookupKind).FirstOrDefault(item => item.IsUserSelectable == true && string.Compare(item.Name, name, StringComparison.OrdinalIgnoreCase) == 0) != null;
				}
			}

			public WebDatabaseStyle GetDatabaseStyleByName(string name, WebStyleLookupKind lookupKind)
			{
				lock (this._manager._cacheLock)
				{
					// Null when nothing matches; the name is compared ordinally ignoring case.
					WebDatabaseStyle retval = this._manager.GetLookupDatabaseStyleSet(lookupKind).FirstOrDefault(item => string.Compare(item.Name, name, StringComparison.OrdinalIgnoreCase) == 0);
					return retval;
				}
			}

			public string[] GetAllDatabaseStyleNames(WebStyleVisibilityKind visibilityKind, WebStyleLookupKind lookupKind)
			{
				HashSet<string> retval = new HashSet<string>();
				lock (this._manager._cacheLock)
				{
					foreach (WebDatabaseStyle databaseStyle in this._manager.GetLookupDatabaseStyleSet(lookupKind))
					{
						if (visibilityKind == WebStyleVisibilityKind.All || databaseStyle.VisibilityKind == visibilityKind)
						{
							// Names are collected case-sensitively, so names that differ only in
							// case stay separate.
							retval.Add(databaseStyle.Name);
						}
					}
				}
				// The order of the array is not specified.
				return retval.ToArray();
			}

			public WebDatabaseStyle[] GetAllDatabaseStyles(WebStyleVisibilityKind visibilityKind, WebStyleLookupKind lookupKind)
			{
				HashSet<WebDatabaseStyle> retval = new HashSet<WebDatabaseStyle>();
				lock (this._manager._cacheLock)
				{
					foreach (WebDatabaseStyle databaseStyle in this._manager.GetLookupDatabaseStyleSet(lookupKind))
					{
						if (visibilityKind == WebStyleVisibilityKind.All || databaseStyle.VisibilityKind == visibilityKind)
						{
							// Filtered by the loaded VisibilityKind property, with All letting
							// every style through.
							retval.Add(databaseStyle);
						}
					}
				}
				// The order of the array is not specified.
				return retval.ToArray();
			}
			#endregion
		}

		/// <summary>
		/// Both the database and memory providers implement this, so a member added here must be
		/// added to both.
		/// </summary>
		private interface IReadProvider
		{
			WebArticleStyle GetArticleStyleByName(string name, WebStyleLookupKind lookupKind);
			WebArticleStyle GetArticleStyleByMetaInfo(PageItemMetaInfo metaInfo, WebStyleLookupKind lookupKind);
			string[] GetAllDistinctArticleStyleCategoryNames(bool addStandard, WebStyleLookupKind lookupKind);
			/// <summary>
			/// The parameter is named styleName here but name in the memory provider; callers that
			/// pass it as a named argument through the interface must use styleName.
			/// </summary>
			bool IsArticleStyleUserSelectable(string styleName, WebStyleLookupKind lookupKind);
			string[] GetAllArticleStyleNames(WebStyleVisibilityKind visibilityKind, WebStyleLookupKind lookupKind);
			string[] GetAllWidgetArticleStyleNamesThatCountAsWidgets(WebStyleVisibilityKind visibilityKind, WebStyleLookupKind lookupKind);
			WebArticleStyle[] GetAllArticleStyles(WebStyleVisibilityKind visibilityKind, WebStyleLookupKind lookupKind);

			string[] GetAllDistinctDatabaseStyleCategoryNames(bool addStandard, WebStyleLookupKind lookupKind);
			/// <summary>
			/// The same naming difference applies here: a named argument through the interface must
			/// be styleName.
			/// </summary>
			bool IsDatabaseStyleUserSelectable(string styleName, WebStyleLookupKind lookupKind);
			WebDatabaseStyle GetDatabaseStyleByName(string name, WebStyleLookupKind lookupKind);
			string[] GetAllDatabaseStyleNames(WebStyleVisibilityKind visibilityKind, WebStyleLookupKind lookupKind);
			WebDatabaseStyle[] GetAllDatabaseStyles(WebStyleVisibilityKind visibilityKind, WebStyleLookupKind lookupKind);
		}
	}
}
