/*
 * A named list type for containers; its three constructors pass straight through to
 * List<WebContainer> and add no behaviour.
 */
using System.Collections.Generic;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Containers
{
    /// <summary>
    /// Typisierte Liste von <see cref="WebContainer"/>-Objekten.
    /// </summary>
    public class WebContainerCollection : List<WebContainer>
    {
        public WebContainerCollection() : base()
        { 
        }
        public WebContainerCollection(IEnumerable<WebContainer> collection) : base(collection)
        {
        }
        public WebContainerCollection(int capacity) : base(capacity)
        { 
        }
    }
}
