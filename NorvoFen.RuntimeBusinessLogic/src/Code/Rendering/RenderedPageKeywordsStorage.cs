/*
 * Collects words from rendered page text into a set and stores them as one lowercase,
 * space-separated string in the PageKeyword row of the page last passed to AddKeywords. The text
 * is stripped of HTML tags, entities and non-word characters first. Flush writes the row and
 * clears the set, Discard clears it without writing, and Read returns a page's stored string, or
 * an empty one when there is none.
 */
using System;
using System.Data;
using System.Text.RegularExpressions;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Managers;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Code.Rendering
{
	public class RenderedPageKeywordsStorage : WebManagerBase
	{
		/// <summary>
		/// Overwritten by each AddKeywords call; Flush writes every collected word under this one
		/// ID.
		/// </summary>
		private int _currentPageID;
		private readonly Zeta.EnterpriseLibrary.Common.Collections.Set<string> _keywords = new Zeta.EnterpriseLibrary.Common.Collections.Set<string>();

		public RenderedPageKeywordsStorage(WebProject webProject) : base(webProject)
		{
		}


		private static readonly Regex _rxKeywords1 = new Regex(@"<[^>]*>", RegexOptions.Singleline);
		/// <summary>
		/// \W+ also matches whitespace, so runs of spaces and punctuation collapse as well. For
		/// example, "&lt;p&gt;Caf&amp;eacute; one-two&lt;/p&gt;" becomes " Caf one two ", and
		/// splitting that yields "", "Caf", "one", "two", "".
		/// </summary>
		private static readonly Regex _rxKeywords2 = new Regex(@"(&[^;]*;)|(\W+)", RegexOptions.Singleline); 
		private static readonly Regex _rxKeywords3 = new Regex(@"\s+", RegexOptions.Singleline); 


		public void AddKeywords(WebPage page, string rawText)
		{
			_currentPageID = page.ID;

			if (!string.IsNullOrEmpty(rawText))
			{
				// Remove HTML tags
				string text = _rxKeywords1.Replace(rawText, " ");
				// Remove special characters
				text = _rxKeywords2.Replace(text, " ");
				// Split words and strip out of duplicates

				string[] keywords = _rxKeywords3.Split(text);
				// The set drops exact duplicates, including the empty strings from leading and
				// trailing spaces; "Home" and "home" stay separate until Flush lowercases them.
				_keywords.AddRange(keywords);
				if (keywords.Length <= 0 && !(string.IsNullOrEmpty(text)))
					_keywords.Add(text);
			}
		}

		/// <summary>
		/// Joins the words with a trailing space each, lowercases the result and strips double
		/// quotes and semicolons. It then updates or adds the page's row with the ID, the current
		/// local time and the text, and clears the set.
		/// </summary>
		public void Flush()
		{
			string allKeywords = string.Empty; 

			// we already have a list that doesn't contain any duplicates
			foreach (string keyword in _keywords)
			{
				allKeywords += keyword + " ";
			}
			allKeywords = allKeywords.ToLowerInvariant(); 
			allKeywords = allKeywords.Replace("\"", string.Empty); 
			allKeywords = allKeywords.Replace(";", string.Empty); 

			string sql = string.Format(@"SELECT * FROM [PageKeyword] WHERE [PageID]={0}", _currentPageID);
			using (var updater = WebProject.DataQuerier.CreateUpdater())
			{
				updater.Open(new Zeta.EnterpriseLibrary.Data.Caching.DataCacheInformation("PageKeyword"), sql);

				DataRow row = updater.CheckGetOrAddNewRow();

				row["PageID"] = Zeta.EnterpriseLibrary.Data.DBHelper.WriteField(_currentPageID);
				row["Date"] = Zeta.EnterpriseLibrary.Data.DBHelper.WriteField(DateTime.Now);
				row["Keywords"] = Zeta.EnterpriseLibrary.Data.DBHelper.WriteField(allKeywords);

				updater.Update(Zeta.EnterpriseLibrary.Data.Common.IdentityControl.NoCricialIdentity);
			}

			Discard();
		}

		public void Discard()
		{
			_keywords.Clear();
		}

		public string Read(WebPage page)
		{
			string sql = string.Format(@"SELECT [Keywords] 
				FROM [PageKeyword] 
				WHERE [PageID]={0}", page.ID);

			object res = WebProject.DataQuerier.ExecuteValue(sql, new Zeta.EnterpriseLibrary.Data.Caching.DataCacheInformation("PageKeyword"));
			// A missing row or value gives an empty string.
			return Zeta.EnterpriseLibrary.Common.ConvertHelper.ToString(res, string.Empty);
		}
	}
}
