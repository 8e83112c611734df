/*
 * Base for typed lists of web objects that can be seeded from an existing sequence; the seeded
 * items are sorted when they support comparison.
 */
using System.Collections.Generic;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Base
{
    public abstract class WebObjectBaseCollection<T> : List<T>
        where T : WebObjectBase
    {
        protected WebObjectBaseCollection()
        {
        }

        protected WebObjectBaseCollection(IEnumerable<T> collection)
        {
            if (collection != null)
            {
                AddRange(collection);
                // Only the first item is tested for comparability, and Sort then applies the
                // default comparer to all items. A null input or a single item skips sorting.
                if (Count > 1 && (this[0] is System.IComparable || this[0] is System.IComparable<T>))
                {
                    Sort();
                }
            }
        }
    }
}
