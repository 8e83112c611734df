/*
 * Exposes a sequence of ints to scripts as a fixed snapshot with count and item.
 */
using System.Collections;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Scripting.Dom
{
    public sealed class IntCollectionScriptObject : BaseCollectionScriptObject
    {
	    internal IntCollectionScriptObject(System.Collections.Generic.IEnumerable<int> associatedObject) : base(convertArray(associatedObject))
        {
        }

        private static IList convertArray(System.Collections.Generic.IEnumerable<int> associatedObject)
        {
            // Boxing each int into an ArrayList gives the IList the base snapshot needs; a null
            // sequence gives an empty collection.
            ArrayList ret = new ArrayList();
            if (associatedObject != null)
            {
                foreach (int item in associatedObject)
                {
                    ret.Add(item);
                }
            }
            return ret;
        }

        public int item(int index)
        {
            // An index outside 0 to count-1 throws from the underlying list.
            return (int)(GetItem(index) ?? 0);
        }
    }
}
