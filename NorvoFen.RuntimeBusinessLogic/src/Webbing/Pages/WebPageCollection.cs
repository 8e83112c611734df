/*
 * List of WebPage objects that starts empty or is filled from a sequence; a null sequence gives an
 * empty list.
 */
using System.Collections.Generic;
using System.Linq;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Pages;

public sealed class WebPageCollection
    : List<WebPage>
{
    public WebPageCollection()
    {
    }

    public WebPageCollection(IEnumerable<WebPage>? collection)
    {
        if (collection != null)
        {
            AddRange(collection);
        }
    }

    public WebPageCollection(IEnumerable<IWebPage>? list)
    {
        if (list != null)
        {
            // Items that are not WebPage instances are skipped without notice.
            foreach (var x in list.OfType<WebPage>())
            {
                Add(x);
            }
        }
    }
}
