/*
 * Converts articles of the old "Standard" style into "Text"-style articles that use the "Standard"
 * item template. ConvertStandardArticles scans every article, active or inactive, matches the
 * style name case-insensitively and checks for cancellation on each article. doProcessArticle
 * converts an article only when each value besides "Text" is blank or parses as boolean false.
 * transferArticle then rewrites the style, template and text and stores the article.
 */
using System;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Common.IO;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Articles;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Upgrading.Web.Core.FromV12.DiscreteArticleConverters
{
	using WebProject = NorvoFen.RuntimeBusinessLogic.Webbing.Projects.WebProject;
	internal sealed class StandardArticleConverter
	{
		private readonly Cancelable _cancelable;
		private readonly IRuntimeBusinessLogicHost _host;
		private readonly WebProject _project;

		private const string OldArticleStyleName = "Standard";
		private const string OldArticleStyleTextFieldName = "Text";

		private const string NewArticleStyle = "Text";
		private const string NewItemTemplate = "Standard";
		private const string NewArticleStyleTextField = "Text";

		public StandardArticleConverter(IRuntimeBusinessLogicHost host, WebProject webProject, Cancelable cancelable)
		{
			_host = host;
			_project = webProject;
			_cancelable = cancelable;
		}

		public void ConvertStandardArticles()
		{
			// Inactive articles are included, so hidden ones are converted as well.
			var articles = _project.PageItemManager.GetAllArticles(PageItemRetrieveActiveMode.ActiveAndInactive);
			foreach (var article in articles)
			{
				_cancelable.CheckThrowCancel();
				if (string.Equals(article.StyleName, OldArticleStyleName, StringComparison.InvariantCultureIgnoreCase))
				{
					doProcessArticle(article);
				}
			}
		}

		/// <summary>
		/// Any non-"Text" value that is non-blank and not false stops the conversion. For example,
		/// values "False" and "" let it through, while "True", "0" or "abc" leave the article
		/// untouched. A null value counts as empty.
		/// </summary>
		private static void doProcessArticle(WebArticle article)
		{
			foreach (string key in article.Values.Keys)
			{
				if (!string.Equals(key, OldArticleStyleTextFieldName, StringComparison.InvariantCultureIgnoreCase))
				{
					var valueCandidate = article.Values[key];
					var valueString = valueCandidate == null ? string.Empty : valueCandidate.ToString();
					if (!string.IsNullOrWhiteSpace(valueString))
					{
						if (!CheckIsBoolFalse(article, key, valueString))
						{
							return; // the article contains other almost used attributes other than "Text" -> ignoring this article
						}
					}
				}
			}
			transferArticle(article);
		}

		internal static bool CheckIsBoolFalse(WebArticle article, string key, string value)
		{
			bool boolValue;
			// bool.TryParse ignores case and surrounding whitespace, so " FALSE " counts as false.
			// Anything it cannot parse makes this method return false.
			var isBool = bool.TryParse(value, out boolValue);
			return isBool && !boolValue;
		}

		internal static void transferArticle(WebArticle article)
		{
			// All changes, including the text copy below, are persisted by the single Store call
			// at the end.
			article.StyleName = NewArticleStyle;
			article.ItemTemplateName = NewItemTemplate;

			// Text-Field
			article.Values[NewArticleStyleTextField] = article.Values[OldArticleStyleTextFieldName];

			// store
			article.Store();
		}
	}
}
