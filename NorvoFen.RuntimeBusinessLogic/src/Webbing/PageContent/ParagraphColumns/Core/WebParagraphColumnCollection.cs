/*
 * A plain list of paragraph columns with the standard List constructors and no added behaviour.
 */
using System.Collections.Generic;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.Core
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
