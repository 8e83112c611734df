/*
 * Converts articles whose style is "News" to the "Text" style during the upgrade.
 * ConvertNewsArticles walks every article, both active and inactive, and checks for cancellation
 * before each one. Articles whose style name matches "News", ignoring case, go to
 * doProcessArticle. That method converts an article only if none of its other fields holds a
 * non-blank value that the StandardArticleConverter check rejects. transferArticle then sets the
 * new style name, writes the text value under the new style's text field and stores the article.
 */
#region Using Directives

using System;
using Ralvenor.VoyagerLibrary.Common.IO;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Articles;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

#endregion

namespace NorvoFen.RuntimeBusinessLogic.Upgrading.Web.Core.FromV12.DiscreteArticleConverters
{
	using WebProject = NorvoFen.RuntimeBusinessLogic.Webbing.Projects.WebProject;
	internal sealed class NewsArticleConverter
	{
		// Fields
		private const string OldArticleStyleName = "News";
		private const string OldArticleStyleTextFieldName = "Text";

		private const string NewArticleStyle = "Text";
		private const string NewArticleStyleTextField = "Text";

		private readonly Cancelable _cancelable;
		private readonly IRuntimeBusinessLogicHost _host;
		private readonly WebProject _project;

		// Methods
		public NewsArticleConverter(IRuntimeBusinessLogicHost host, WebProject project, Cancelable cancelable)
		{
			this._host = host;
			this._project = project;
			this._cancelable = cancelable;
		}

		public void ConvertNewsArticles()
		{
			var allNews = this._project.PageItemManager.GetAllArticles(PageItemRetrieveActiveMode.ActiveAndInactive);
			foreach (WebArticle news in allNews)
			{
				// Each article is stored as soon as it is converted, so a cancel raised here keeps
				// the articles already converted and skips the rest.
				CancelHelper.CheckThrowCancel(this._cancelable);

				if (String.Equals(news.StyleName, OldArticleStyleName, StringComparison.InvariantCultureIgnoreCase))
				{
					doProcessArticle(news);
				}
			}
		}

		private static void doProcessArticle(WebArticle article)
		{
			// One field other than Text whose value is non-blank and fails CheckIsBoolFalse is
			// enough to leave the whole article in the old style. A null value becomes an empty
			// string, so it never blocks the conversion.
			foreach (string key in article.Values.Keys)
			{
				if (!String.Equals(key, OldArticleStyleTextFieldName, StringComparison.InvariantCultureIgnoreCase))
				{
					object value = article.Values[key];
					string stringValue = value == null ? String.Empty : value.ToString();
					if (!String.IsNullOrWhiteSpace(stringValue) &&
					    StandardArticleConverter.CheckIsBoolFalse(article, key, stringValue) == false)
					{
						return;
					}
				}
			}

			transferArticle(article);
		}

		/// <summary>
		/// Store runs after both the style name and the text value are set, so the two changes are
		/// saved together.
		/// </summary>
		internal static void transferArticle(WebArticle article)
		{
			article.StyleName = NewArticleStyle;
			article.Values[NewArticleStyleTextField] = article.Values[OldArticleStyleTextFieldName];
			article.Store();
		}
	}
}
