/*
 * Wraps a sequence of regex captures for scripts. Each capture becomes a RegexCaptureScriptObject
 * that shares the given RenderingContext, and the results are kept as a fixed snapshot.
 */
using System.Collections;
using System.Linq;
using System.Text.RegularExpressions;
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Scripting.Dom
{
    public sealed class RegexCaptureCollectionScriptObject : BaseCollectionScriptObject
    {
        internal RegexCaptureCollectionScriptObject(RenderingContext scriptContext,
            System.Collections.Generic.IEnumerable<Capture> associatedObject)
            : base(convertArray(scriptContext, associatedObject))
        {
        }

        private static IList convertArray(RenderingContext scriptContext,
            System.Collections.Generic.IEnumerable<Capture> associatedObject)
        {
            ArrayList ret = new ArrayList();
            if (associatedObject != null)
            {
                // Null captures are skipped, so count can be lower than the length of the source
                // sequence; a null sequence gives an empty collection.
                foreach (Capture item in associatedObject.Where(a => a != null))
                {
                    if (item != null)
                    {
                        ret.Add(new RegexCaptureScriptObject(scriptContext, item));
                    }
                }
            }
            return ret;
        }

        public RegexCaptureScriptObject item(int index)
        {
            // The cast holds because convertArray stores only RegexCaptureScriptObject instances.
            return (RegexCaptureScriptObject)GetItem(index);
        }
    }
}
