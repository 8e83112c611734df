/*
 * A List of WebDatabase objects with no added behaviour.
 */
using System.Collections.Generic;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Databases
{
   public class WebDatabaseCollection : List<WebDatabase>
   {
      public WebDatabaseCollection()
      {
      }
   }
}
