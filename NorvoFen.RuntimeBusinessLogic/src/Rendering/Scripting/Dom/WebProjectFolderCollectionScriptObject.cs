/*
 * Presents a list of project folders to scripts by wrapping each WebProjectFolder as a
 * WebProjectFolderScriptObject. That wrapper extends the page wrapper, so each item offers the
 * page members plus folder members such as pagesForLevel and startPage.
 */
#region Using

using System.Collections;
using System.Collections.Generic;
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;

#endregion

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Scripting.Dom
{
    public sealed class WebProjectFolderCollectionScriptObject : BaseCollectionScriptObject
    {
        #region Fields

        private readonly IList<WebProjectFolder> _associatedObject;

        #endregion

        #region Private & Internal methods

        internal WebProjectFolderCollectionScriptObject(RenderingContext renderingContext, IList<WebProjectFolder> associatedObject)
            : base(convertArray(renderingContext, associatedObject))
        {
            _associatedObject = associatedObject;
        }


        // Gets the inner array (this can be seen from javascript!)
        private static IList convertArray(RenderingContext renderingContext, IEnumerable<WebProjectFolder> associatedObject)
        {
            var result = new ArrayList();
            // A null list is treated as no folders and produces an empty list.
            if (associatedObject != null)
            {
                foreach (var old in associatedObject)
                {
                    // The built list keeps the folders in their input order.
                    result.Add(new WebProjectFolderScriptObject(renderingContext, old));
                }
            }
            return result;
        }

        #endregion

        #region Methods & Properties

        public WebProjectFolderScriptObject item(int index)
        {
            // The cast relies on convertArray having stored only folder wrappers.
            return (WebProjectFolderScriptObject)GetItem(index);
        }

        #endregion
    }
}
