/*
 * A plain list type for WebDatabaseItem objects, with no added members.
 */
using System.Collections.Generic;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Databases
{
    public class WebDatabaseItemCollection : List<WebDatabaseItem> {}
}
