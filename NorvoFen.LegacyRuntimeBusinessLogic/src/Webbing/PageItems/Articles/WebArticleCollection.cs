/*
 * A list of WebArticle objects that adds no members to List<T>.
 */
using System.Collections.Generic;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Articles
{
	public class WebArticleCollection : List<WebArticle>
	{
		public WebArticleCollection()
		{
		}
	}
}
