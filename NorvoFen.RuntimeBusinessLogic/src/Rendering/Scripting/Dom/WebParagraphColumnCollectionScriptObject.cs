/*
 * Exposes the columns of a paragraph to scripts as a typed list. convertArray wraps each
 * WebParagraphColumn in a WebParagraphColumnScriptObject and hands the list to the base
 * constructor, and item(index) returns entries cast back to the column wrapper type.
 */
#region Using

using System.Collections;
using System.Collections.Generic;
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.Core;

#endregion

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Scripting.Dom
{
    public sealed class WebParagraphColumnCollectionScriptObject : BaseCollectionScriptObject
    {
        #region Fields

        private readonly WebParagraphColumnCollection _associatedObject;

        #endregion

        #region Private & Internal methods

        internal WebParagraphColumnCollectionScriptObject(RenderingContext renderingContext, WebParagraphColumnCollection associatedObject)
            : base(convertArray(renderingContext, associatedObject))
        {
            _associatedObject = associatedObject;
        }


        // Gets the inner array (this can be seen from javascript!)
        private static IList convertArray(RenderingContext renderingContext, IEnumerable<WebParagraphColumn> associatedObject)
        {
            var result = new ArrayList();
            // Null input leaves the list empty, so a paragraph without a column collection gives
            // scripts an empty collection.
            if (associatedObject != null)
            {
                foreach (var old in associatedObject)
                {
                    // Wrapping happens here, once per collection object. Each column wrapper
                    // builds its articles and core values lazily on first access.
                    result.Add(new WebParagraphColumnScriptObject(renderingContext, old));
                }
            }
            return result;
        }

        #endregion

        #region Methods & Properties

        public WebParagraphColumnScriptObject item(int index)
        {
            // This cast succeeds because convertArray adds only column wrappers.
            return (WebParagraphColumnScriptObject)GetItem(index);
        }

        #endregion
    }
}
