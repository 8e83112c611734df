/*
 * Turns rendered page text into keywords and saves them in the PageKeyword table. AddKeywords
 * strips markup and splits text into words, gathering them across calls. Flush joins the words
 * into one lower-cased string, writes it under the page ID from the latest AddKeywords call and
 * clears the words. Read returns that string for a page.
 */
using System.Text.RegularExpressions;
using Zeta.EnterpriseLibrary;
using Zeta.EnterpriseLibrary.Common;
using Zeta.EnterpriseLibrary.Common.Collections;
using Zeta.EnterpriseLibrary.Data;
using Zeta.EnterpriseLibrary.Data.Base;
using Zeta.EnterpriseLibrary.Data.Caching;
using Zeta.EnterpriseLibrary.Data.Common;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Managers;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Code.Rendering.Core
{
	/// <summary>
	/// Summary description for RenderedPageKeywordsStorage.
	/// </summary>
	public class RenderedPageKeywordsStorage : WebManagerBase
	{
		private static readonly Regex RxKeywords1 = new Regex("<[^>]*>",RegexOptions.Singleline);
		/// <summary>
		/// Entities and runs of non-word characters become spaces, so ' Hi&amp;amp;bye ' becomes '
		/// Hi bye '.
		/// </summary>
		private static readonly Regex RxKeywords2 = new Regex("(&[^;]*;)|(\\W+)",RegexOptions.Singleline);
		private static readonly Regex RxKeywords3 = new Regex(@"\s+",RegexOptions.Singleline);
		private int _currentPageID = 0;
		private readonly Set<string> _keywords = new Set<string>();

		public RenderedPageKeywordsStorage(WebProject webProject) : base(webProject)
		{
		}

		public void AddKeywords(WebPage page, string rawText)
		{
			// Only the latest page ID is kept, so words from an earlier page that were not yet
			// flushed or discarded are saved under this one.
			this._currentPageID = page.ID;

			if(!string.IsNullOrEmpty(rawText)) {
				string rawHtmlText = RxKeywords1.Replace(rawText," ");
				string transformedText = RxKeywords2.Replace(rawHtmlText," ");
				// Whitespace at either end yields empty entries, so ' Hi bye ' splits into '',
				// 'Hi', 'bye' and ''.
				string[] words = RxKeywords3.Split(transformedText);

				this._keywords.AddRange(words);
				if(words.Length <= 0 && !string.IsNullOrEmpty(transformedText)) {
					this._keywords.Add(transformedText);
				}
			}
		}

		public void Flush()
		{
			string sKeywords = string.Empty;
			foreach(string keyword in this._keywords) {
				sKeywords += keyword + " ";
			}
			sKeywords = sKeywords.ToLowerInvariant();
			sKeywords = sKeywords.Replace("\"", string.Empty);
			sKeywords = sKeywords.Replace(";", string.Empty);

			string commandText = string.Format("SELECT * FROM [PageKeyword] WHERE [PageID]={0}", this._currentPageID);
			using(IAdoNetUpdater updater = this.WebProject.DataQuerier.CreateUpdater()) {
				updater.Open(new DataCacheInformation("PageKeyword"), commandText);

				System.Data.DataRow row = updater.CheckGetOrAddNewRow();
				row["PageID"] = DBHelper.WriteField(this._currentPageID);
				row["Date"] = DBHelper.WriteField(System.DateTime.Now);
				row["Keywords"] = DBHelper.WriteField(sKeywords);

				updater.Update(IdentityControl.KeepIdentity);
			}

			// Clears the words only; _currentPageID keeps its value.
			Discard();
		}

		public void Discard()
		{
			this._keywords.Clear();
		}

		public string Read(WebPage page)
		{
			string commandText = string.Format(@"SELECT [Keywords] 
				FROM [PageKeyword] 
				WHERE [PageID]={0}", page.ID);

			object value = this.WebProject.DataQuerier.ExecuteValue(commandText, new DataCacheInformation("PageKeyword"));
			// When no row exists for the page, the given default is returned instead.
			return ConvertHelper.ToString(value, string.Empty);
		}
	}
}
