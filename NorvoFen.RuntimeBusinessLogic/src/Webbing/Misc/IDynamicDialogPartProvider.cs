/*
 * Supplies a dynamic dialog part with an article style, a new-item flag, values, and the article,
 * which JSON serialization skips.
 */
using Newtonsoft.Json;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Misc
{
	public interface IDynamicDialogPartProvider
	{
        IArticleStyleLike ArticleStyle { get; }
		bool IsNew { get; }
		StringObjectDictionary Values { get; }
        [JsonIgnore]
        WebArticle Article { get; }
	}	
}
