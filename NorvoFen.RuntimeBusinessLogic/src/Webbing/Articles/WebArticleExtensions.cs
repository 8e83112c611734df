/*
 * Formats a web article as a short log label: its quoted name and its ID, or the text null when
 * there is no article.
 */
using System;
using NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Core;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Articles
{
	public static class WebArticleExtensions
	{
		public static string ToShortLogInfo(this WebArticle article)
		{
			if(article != null)
				return String.Format("'{0}', ID {1}", article.Name, article.ID);
			else
				return "null";
		}
	}
}
