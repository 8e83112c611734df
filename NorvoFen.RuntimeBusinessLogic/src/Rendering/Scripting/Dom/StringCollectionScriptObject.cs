/*
 * Exposes a sequence of strings to scripts as a fixed snapshot with count and item; a null
 * sequence gives an empty collection.
 */
using System.Collections;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Scripting.Dom
{
    public sealed class StringCollectionScriptObject : BaseCollectionScriptObject
    {
        internal StringCollectionScriptObject(System.Collections.Generic.IEnumerable<string> associatedObject) : base(convertArray(associatedObject))
        {
        }

        private static IList convertArray(System.Collections.Generic.IEnumerable<string> associatedObject)
        {
            ArrayList ret = new ArrayList();
            if (associatedObject != null)
            {
                foreach (string item in associatedObject)
                {
                    ret.Add(item);
                }
            }
            return ret;
        }

        public string item(int index)
        {
            // Null entries are kept and come back as null; an index outside 0 to count-1 throws.
            return (string)GetItem(index);
        }
    }
}
