/*
 * A typed list of WebParagraphColumn items whose three constructors pass straight to List<T>:
 * empty, copied from a sequence, or given a starting capacity.
 */
using System.Collections.Generic;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Paragraphs
{
public class WebParagraphColumnCollection : List<WebParagraphColumn>
    {
    public WebParagraphColumnCollection()
        {
        }

    public WebParagraphColumnCollection(IEnumerable<WebParagraphColumn> collection)
            : base(collection)
        {
        }

    public WebParagraphColumnCollection(int capacity)
            : base(capacity)
        {
        }
    }
}
