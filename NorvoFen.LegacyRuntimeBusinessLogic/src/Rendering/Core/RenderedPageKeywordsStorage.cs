/*
 * Gathers keyword tokens from AddKeywords calls into one set and writes them as a single keyword
 * string for a page to the PageKeyword table. Callers add keywords one or more times and then call
 * Flush or Discard; Flush saves under the page ID from the last AddKeywords call and clears the
 * set. Read returns the stored string for a page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Caching;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Base;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Core
{
	/// <summary>
	/// Stores rendered page keywords
	/// </summary>
	public class RenderedPageKeywordsStorage : WebManagerBase
	{
		/// <summary>
		/// Removes duplicate tokens across calls and is kept until Flush or Discard clears it.
		/// </summary>
		readonly HashSet<string> _keywords = new HashSet<string>();
		/// <summary>
		/// Page ID from the most recent AddKeywords call; zero until the first call and kept after
		/// a flush.
		/// </summary>
		int _currentPageID;

		public RenderedPageKeywordsStorage(WebProject webProject)
			: base(webProject)
		{
		}

		/// <summary>
		/// Adds space separated keywords to storage.
		/// </summary>
		/// <param name="page"></param>
		/// <param name="rawText"></param>
		public void AddKeywords(WebPage page, string rawText)
		{
			// The page ID is updated even when the text is empty, so a following Flush saves under
			// this page.
			_currentPageID = page.ID;

			if (!string.IsNullOrEmpty(rawText))
			{
				var tokens = PageKeywordsWordTokenizer.Tokenize(rawText);
				_keywords.UnionWith(tokens);
			}

		}

		/// <summary>
		/// Saves the collected keywords to the database, discarding duplicate elements.
		/// </summary>
		public void Flush()
		{
			// Tokens are joined with a trailing space each, so "alpha" and "beta" become "alpha
			// beta " in set enumeration order, then lower-cased with quotes and semicolons
			// removed.
			var joinedKeywords = _keywords.Aggregate(string.Empty, (current, s) => current + (s + " "));
			joinedKeywords = joinedKeywords.ToLowerInvariant();
			joinedKeywords = joinedKeywords.Replace("\"", string.Empty);
			joinedKeywords = joinedKeywords.Replace(";", string.Empty);

			var sql = string.Format("SELECT * FROM [PageKeyword] WHERE [PageID]={0}", _currentPageID);

			using (var adoUpdater = WebProject.DataQuerier.CreateUpdater())
			{
				adoUpdater.Open(new DataCacheInformation(new[]
					                                         {
					                                         	"PageKeyword"
					                                         }),
				                sql);
				// The row is filled with the page ID, the current local time and the joined
				// keywords, then written by Update.
				var row = adoUpdater.CheckGetOrAddNewRow();
				row["PageID"] = DBHelper.WriteField(_currentPageID);
				row["Date"] = DBHelper.WriteField(DateTime.Now);
				row["Keywords"] = DBHelper.WriteField(joinedKeywords);
				adoUpdater.Update();
			}

			// Only the keyword set is cleared; the page ID stays.
			Discard();
		}

		/// <summary>
		/// Discards the collected keywords
		/// </summary>
		public void Discard()
		{
			_keywords.Clear();
		}

		/// <summary>
		/// Reads space separated keywords from database.
		/// </summary>
		/// <param name="page"></param>
		/// <returns></returns>
		public string Read(WebPage page)
		{
			// Returns the keywords as Flush saved them: lower-case and space-separated with a
			// trailing space.
			var sql = string.Format(@"SELECT [Keywords] 
				FROM [PageKeyword] 
				WHERE [PageID]={0}", page.ID);

			var result = WebProject.DataQuerier.ExecuteValue(sql, new DataCacheInformation(new[]
				                                                                              {
				                                                                              	"PageKeyword"
				                                                                              }));
			return ConvertHelper.ToString(result, string.Empty);
		}
	}
}
