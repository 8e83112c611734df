/*
 * Gathers keywords tokenized from rendered page text into one set and stores them as a single row
 * in the PageKeyword table, then reads that row back per page. AddKeywords may be called any
 * number of times, followed by Flush or Discard. The set and the page ID carry over between calls
 * until then.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Caching;
using Ralvenor.VoyagerLibrary.Data.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Pages
{
	public class RenderedPageKeywordsStorage : WebManagerBase
	{
		private readonly HashSet<string> _keywords = new HashSet<string>();
		/// <summary>
		/// Overwritten by every AddKeywords call, so Flush files all gathered words under the last
		/// page passed in.
		/// </summary>
		private int _currentPageID = 0;

		public RenderedPageKeywordsStorage(WebProject webProject) : base(webProject)
		{
		}

		public void AddKeywords(WebPage page, string rawText)
		{
			_currentPageID = page.ID;
			if (!string.IsNullOrEmpty(rawText))
			{
				var words = PageKeywordsWordTokenizer.Tokenize(rawText);
				_keywords.UnionWith(words);
			}
		}

		public void Flush()
		{
			// Each word gets a trailing space, so {Foo, bar} becomes "Foo bar " and then "foo bar
			// ". Set enumeration order is not fixed, so word order may vary.
			string finalKeywords = _keywords.Aggregate(string.Empty, (current, s) => current + s + " ");
			finalKeywords = finalKeywords.ToLowerInvariant();
			finalKeywords = finalKeywords.Replace("\"", string.Empty);
			finalKeywords = finalKeywords.Replace(";", string.Empty);

			string sqlSelect = string.Format("SELECT * FROM [PageKeyword] WHERE [PageID]={0}", _currentPageID);
			using (var updater = WebProject.DataQuerier.CreateUpdater())
			{
				// The select limits the updater to the rows for this page ID.
				updater.Open(new DataCacheInformation(new[] { "PageKeyword" }), sqlSelect);
				var row = updater.CheckGetOrAddNewRow();
				row["PageID"] = DBHelper.WriteField(_currentPageID);
				row["Date"] = DBHelper.WriteField(DateTime.Now);
				row["Keywords"] = DBHelper.WriteField(finalKeywords);
				updater.Update(IdentityControl.AddOrUpdate);
			}

			// Clearing after the write lets the instance gather the next page's words. The page ID
			// is kept.
			Discard();
		}

		public void Discard()
		{
			_keywords.Clear();
		}

		public string Read(WebPage page)
		{
			string sqlQuery = string.Format(@"SELECT [Keywords] 
				FROM [PageKeyword] 
				WHERE [PageID]={0}", page.ID);

			object resultValue = WebProject.DataQuerier.ExecuteValue(sqlQuery, new DataCacheInformation(new[] { "PageKeyword" }));
			// string.Empty is passed as the fallback for the converted value.
			return ConvertHelper.ToString(resultValue, string.Empty);
		}
	}
}
