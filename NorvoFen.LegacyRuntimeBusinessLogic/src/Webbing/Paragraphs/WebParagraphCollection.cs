using System.Collections.Generic;

// ReSharper disable once CheckNamespace
namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Paragraphs
{
    /// <summary>
    /// WebParagraphCollection
    /// </summary>
    public class WebParagraphCollection : List<WebParagraph>
    {
        /// <summary>
        /// WebParagraphCollection
        /// </summary>
        public WebParagraphCollection()
        {
        }

        /// <summary>
        /// WebParagraphCollection
        /// </summary>
        /// <param name="collection"></param>
        public WebParagraphCollection(IEnumerable<WebParagraph> collection) : base(collection)
        {
        }

        /// <summary>
        /// WebParagraphCollection
        /// </summary>
        /// <param name="capacity"></param>
        public WebParagraphCollection(int capacity)
            : base(capacity)
        {
        }
    }
}
