/*
 * Collects keywords tokenized from page text into one de-duplicated set and saves them as a single
 * space-separated string for a page in the PageKeyword table. AddKeywords accumulates, Flush
 * writes and then clears the set, Discard clears without writing, and Read returns the stored
 * string. Only the page ID from the latest AddKeywords call is kept, so all keywords gathered so
 * far are saved under that one page.
 */
using System.Collections.Generic;
using System.Data;
using System.Text;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.CommonInterfaces;
using NorvoFen.Data;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Base;
using Ralvenor.VoyagerLibrary.Data.Caching;
using NorvoFen.Data.Abstract;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Supplemental;

public class RenderedPageKeywordsStorageNew : WebManagerBase
{
	private int _currentPageID;

	private readonly HashSet<string> _keywords = [];

	public RenderedPageKeywordsStorageNew(WebProject webProject)
		: base(webProject)
	{
	}

	public void AddKeywords(WebPage page, string rawText)
	{
		// Set before the empty-text check, so even empty text makes this page the target of the
		// next Flush.
		_currentPageID = page.ID;
		if (string.IsNullOrEmpty(rawText)) { return; }

		IEnumerable<string> newKeywords = PageKeywordsWordTokenizerNew.Tokenize(rawText);
		_keywords.UnionWith(newKeywords);
	}

	public void Flush()
	{
		StringBuilder sb = new StringBuilder();
		LogAndTraceHelper.LogInfo($"About to flush page keyword storage for „{_keywords.Count}“ keywords.");
		foreach (string keyword in _keywords)
		{
			if (sb.Length > 0)
			{
				sb.Append(" ");
			}

			// For example "Foo;" is written as foo; since lowercasing happens after
			// de-duplication, Foo and foo in the set both come out as foo.
			string sanitizedKeyword = keyword
				.ToLowerInvariant()
				.Replace("\"", string.Empty)
				.Replace(";", string.Empty);
			sb.Append(sanitizedKeyword);
		}

		// With no data querier the updater is null and every step is skipped, yet Discard still
		// clears the set.
		using (IAdoNetUpdater du = WebProject.DataQuerier?.CreateUpdater())
		{
			du?.Open(new DataCacheInformation("PageKeyword"), $@"SELECT * FROM [PageKeyword] WHERE [PageID]={_currentPageID}");
			DataRow dr = du?.CheckGetOrAddNewRow();
			if (dr != null)
			{
				dr["PageID"] = DBHelper.WriteField(_currentPageID);
				dr["Date"] = DBHelper.WriteField(System.DateTime.Now);
				dr["Keywords"] = DBHelper.WriteField(sb.ToString());
			}

			du?.Update();
		}


		LogAndTraceHelper.LogInfo($"Finished flushing page keyword storage for „{_keywords.Count}“ keywords.");

		Discard();
	}

	public void Discard()
	{
		_keywords.Clear();
	}

	public string Read(WebPage page)
	{
		string sql = $@"SELECT [Keywords]
                FROM [PageKeyword]
                WHERE [PageID]={page.ID}";
		// Falls back to an empty string when the query yields no value.
		string result = ConvertHelper.ToString(WebProject.DataQuerier?.ExecuteValue(sql, new DataCacheInformation("PageKeyword")), string.Empty);
		return result;
	}
}
