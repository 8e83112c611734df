/*
 * Collects image album index values from every entry of an article's values.
 */
using System.Collections.Generic;

using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Indexing;
 
namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Specialized.ImageAlbum
{
	internal class WebArticleImageAlbumIndexCreator
	{
		private readonly WebArticle _article = null;


		public WebArticleImageAlbumIndexCreator(WebArticle article)
		{
			_article = article;
		}


		public IEnumerable<string> GetValues()
		{
			List<string> result = new List<string>();
			foreach (string key in _article.Values.Keys)
			{
				// A new WebArticleImageIndexCreator is made for each key. Values that are not
				// strings are passed as null, and empty or null results are dropped.
				string indexValue = new WebArticleImageIndexCreator(_article).GenerateImageAlbumIndex(_article.Values[key] as string);
				if (string.IsNullOrEmpty(indexValue) == false)
				{
					result.Add(indexValue);
				}
			}
			return result;
		}
	}
}
