/*
 * A list of WebParagraph that only passes its three constructors through to List: empty, seeded
 * from an enumerable, or with a starting capacity.
 */
using System.Collections.Generic;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns
{
    public class WebParagraphCollection : List<WebParagraph>
    {
        public WebParagraphCollection()
            : base()
        {
        }

        public WebParagraphCollection(IEnumerable<WebParagraph> collection)
            : base(collection)
        {
        }

        public WebParagraphCollection(int capacity)
            : base(capacity)
        {
        }
    }
}
