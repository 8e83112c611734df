/*
 * A plain List of WebArticle objects that adds no members of its own.
 */
using System.Collections.Generic;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Articles
{
    public class WebArticleCollection: List<WebArticle>
    {
    }
}
