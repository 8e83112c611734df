/*
 * Converts articles in the "Überschrift" style by giving each a heading level taken from its item
 * template name. ConvertUeberschriftArticles scans all articles, both active and inactive, and
 * checks for cancellation before each one. Articles whose style name matches, ignoring case, go to
 * transferArticle, which sets NameLevel and stores the article. The style name itself is not
 * changed.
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
	internal sealed class UeberschriftArticleConverter
	{
		// Fields
		private const string OldArticleStyleName = "Überschrift"; // = "Heading" in English

		private readonly Cancelable _cancelable;
		private readonly IRuntimeBusinessLogicHost _host;
		private readonly WebProject _project;

		// Methods
		public UeberschriftArticleConverter(IRuntimeBusinessLogicHost host, WebProject webProject, Cancelable cancelable)
		{
			this._host = host;
			this._project = webProject;
			this._cancelable = cancelable;
		}

		public void ConvertUeberschriftArticles()
		{
			var allArticles = this._project.PageItemManager.GetAllArticles(PageItemRetrieveActiveMode.ActiveAndInactive);
			foreach (WebArticle article in allArticles)
			{
				CancelHelper.CheckThrowCancel(this._cancelable);

				if (String.Equals(article.StyleName, OldArticleStyleName, StringComparison.InvariantCultureIgnoreCase))
				{
					transferArticle(article);
				}
			}
		}

		/// <summary>
		/// Returns true only when the value parses as a Boolean and is false. Boolean.TryParse
		/// ignores case and surrounding whitespace. For example, "False" gives true, "true" gives
		/// false, and "yes" fails to parse and gives false.
		/// </summary>
		internal static bool CheckIsBoolFalse(WebArticle article, string key, string value)
		{
			bool boolValue;
			if (Boolean.TryParse(value, out boolValue) == false) return false;
			return !boolValue;
		}

		internal static void transferArticle(WebArticle article)
		{
			// Lower-casing lets "Überschrift 1" and "überschrift 1" both map to h1. Any other
			// name, such as "Überschrift 4", falls back to h2.
			switch (article.ItemTemplateName.ToLowerInvariant())
			{
				case "überschrift 1":
					article.NameLevel = "h1";
					break;
				case "überschrift 2":
					article.NameLevel = "h2";
					break;
				case "überschrift 3":
					article.NameLevel = "h3";
					break;
				default:
					article.NameLevel = "h2";
					break;
			}
			article.Store();
		}
	}
}
