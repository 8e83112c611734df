/*
 * Wraps a paragraph collection for page scripts. The constructor turns each paragraph into a
 * WebParagraphScriptObject before the base constructor runs, and item(index) casts the base lookup
 * back to that type.
 */
#region Using

using System.Collections;
using System.Collections.Generic;
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Core;

#endregion

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Scripting.Dom
{
    public sealed class WebParagraphCollectionScriptObject : BaseCollectionScriptObject
    {
        #region Fields

        private readonly WebParagraphCollection _associatedObject;

        #endregion

        #region Private & Internal methods

        internal WebParagraphCollectionScriptObject(RenderingContext renderingContext, WebParagraphCollection associatedObject)
            : base(convertArray(renderingContext, associatedObject))
        {
            _associatedObject = associatedObject;
        }


        // Gets the inner array (this can be seen from javascript!)
        private static IList convertArray(RenderingContext renderingContext, IEnumerable<WebParagraph> associatedObject)
        {
            var result = new ArrayList();
            // A null collection gives an empty list instead of an exception, so scripts see no
            // items.
            if (associatedObject != null)
            {
                foreach (var old in associatedObject)
                {
                    // Every wrapper gets the same rendering context, which its articles and value
                    // lookups read later.
                    result.Add(new WebParagraphScriptObject(renderingContext, old));
                }
            }
            return result;
        }

        #endregion

        #region Methods & Properties

        public WebParagraphScriptObject item(int index)
        {
            // The cast holds because convertArray filled the list only with
            // WebParagraphScriptObject instances.
            return (WebParagraphScriptObject)GetItem(index);
        }

        #endregion
    }
}
