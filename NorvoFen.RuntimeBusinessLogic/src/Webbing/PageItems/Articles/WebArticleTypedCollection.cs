/*
 * Typed collection of WebArticle objects that can be seeded from a list; a null or empty list
 * leaves it empty.
 */
using System.Collections.Generic;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Articles
{
   public class WebArticleTypedCollection : WebObjectBaseCollection<WebArticle>
   {
      public WebArticleTypedCollection()
      {
      }

      public WebArticleTypedCollection(List<WebArticle> collection)
      {
         if(collection != null && collection.Count > 0)
         {
            AddRange(collection.ToArray());
         }
      }
   }
}
