/*
 * Copies a list into a fixed snapshot when the object is built, so script-facing collection
 * wrappers expose a stable count and indexed items. Subclasses convert their source sequence into
 * an IList and pass it to the base constructor, then read items back through GetItem, ToArray or
 * Cast.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Scripting.Dom
{
    public abstract class BaseCollectionScriptObject
    {
	    private readonly List<object> _items;
	    private readonly int _count;

	    protected BaseCollectionScriptObject(IList list)
	    {
		    // A null or empty list yields an empty snapshot, so count is then 0.
		    _items = createSnapshot(list);
		    _count = _items.Count;
	    }

	    public int count => _count;

	    protected object GetItem(int index)
        {
            return _items[index];
        }

	    protected Array ToArray(Type type)
	    {
		    Array ret = Array.CreateInstance(type, _count);
		    for (int i = 0; i < _count; i++)
		    {
			    ret.SetValue(_items[i], i);
		    }
		    return ret;
	    }

	    public IEnumerable<T> Cast<T>()
	    {
		    return _items.Cast<T>();
	    }

	    private static List<object> createSnapshot(IList list)
	    {
		    if (list == null || list.Count <= 0)
		    {
			    return new List<object>();
		    }

		    List<object> ret = new List<object>(list.Count);
		    foreach (object item in list)
		    {
			    ret.Add(item);
		    }
		    return ret;
	    }
    }
}
