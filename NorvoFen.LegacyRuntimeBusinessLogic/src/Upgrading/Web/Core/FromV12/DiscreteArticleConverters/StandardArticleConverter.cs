/*
 * Converts each "Standard"-style article to the "Text" style with the "Standard" item template,
 * but only when it holds no meaningful content besides its text field. ConvertStandardArticles
 * walks all articles, active and inactive, and passes matches to doProcessArticle. That method
 * inspects the other values and calls transferArticle, which rewrites and stores the article.
 */
using System;
using System.Collections.Generic;
using Ralvenor.VoyagerLibrary.Common.IO;
using NorvoFen.CommonInterfaces;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Base;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Articles;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Common;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Upgrading.Web.Core.FromV12.DiscreteArticleConverters
{
	internal sealed class StandardArticleConverter
	{
		private const string OldArticleStyleName = "Standard";
		private const string OldArticleStyleTextFieldName = "Text";

		private const string NewArticleStyle = "Text"; // otherwise users wouldn't be able to change the style name to the desired - e.g., TextOnly
		private const string NewItemTemplate = "Standard";
		private const string NewArticleStyleTextField = "Text";

		private readonly Cancelable _cancelable;
		private readonly IRuntimeBusinessLogicHost _host;
		private readonly WebProject _project;

		public StandardArticleConverter(IRuntimeBusinessLogicHost host, WebProject webProject, Cancelable cancelable)
		{
			_host = host;
			_project = webProject;
			_cancelable = cancelable;
		}

		public void ConvertStandardArticles()
		{
			// Inactive articles are included, so hidden "Standard" articles are converted as well.
			IEnumerable<WebArticle> articles = _project.PageItemManager.GetAllArticles(PageItemRetrieveActiveMode.ActiveAndInactive);
			
			foreach (WebArticle article in articles)
			{
				// Cancellation is checked once per article, before the style match, so a cancel
				// can end the run between articles.
				CancelHelper.CheckThrowCancel(_cancelable, null);

				if (string.Equals(article.StyleName, OldArticleStyleName, StringComparison.InvariantCultureIgnoreCase))
				{
					doProcessArticle(article);
				}
			}
		}

		private static void doProcessArticle(WebArticle article)
		{
			// Any value outside the text field that is non-blank and not a parsable false keeps
			// the whole article unchanged; e.g. "False" or whitespace lets the loop go on, while
			// "true" or "abc" returns early.
			foreach (string key in article.Values.Keys)
			{
				if (!string.Equals(key, NewArticleStyleTextField, StringComparison.InvariantCultureIgnoreCase))
				{
					object objValue = article.Values[key];
					string value = objValue == null ? string.Empty : objValue.ToString();

					if (!string.IsNullOrWhiteSpace(value))
					{
						if (!CheckIsBoolFalse(article, key, value))
						{
							return; // exit method!
						}
					}
				}
			}

			// transferArticle runs only after the key loop has finished, so changing Values there
			// does not disturb the enumeration above.
			transferArticle(article);
		}

		/// <summary>
		/// Returns true only when the value parses as a boolean and equals false; unparsable text
		/// and true both give false.
		/// </summary>
		internal static bool CheckIsBoolFalse(WebArticle article, string key, string value)
		{
			bool checkValue;

			if (bool.TryParse(value, out checkValue))
			{
				if (!checkValue)
				{
					return true;
				}
			}

			return false;
		}

		internal static void transferArticle(WebArticle article)
		{
			article.StyleName = NewArticleStyle;

			article.ItemTemplateName = NewItemTemplate;

			article.Values[NewArticleStyleTextField] = article.Values[OldArticleStyleTextFieldName];

			// Store persists the new style, template and text value.
			article.Store();
		}
	}
}
