/*
 * Wraps a list of RSS feed descriptions for scripts. Each entry becomes a
 * RssFeedInformationScriptObject in a fixed snapshot, and a reference to the source list is kept.
 */
using System.Collections;
using System.Collections.Generic;
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Rendering.Rss;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Scripting.Dom
{
    public sealed class RssFeedInformationCollectionScriptObject : BaseCollectionScriptObject
    {
	    private readonly List<RssFeedInformation> _associatedObject;

	    internal RssFeedInformationCollectionScriptObject(RenderingContext renderingContext, List<RssFeedInformation> associatedObject)
		    : base(convertArray(renderingContext, associatedObject))
	    {
		    _associatedObject = associatedObject;
	    }

	    private static IList convertArray(RenderingContext scriptContext, IEnumerable<RssFeedInformation> associatedObject)
	    {
		    ArrayList ret = new ArrayList();
		    if (associatedObject != null)
		    {
			    // Unlike the capture collection, this does not filter out null entries; they are
			    // wrapped, and their name and url throw when read.
			    foreach (RssFeedInformation item in associatedObject)
			    {
				    ret.Add(new RssFeedInformationScriptObject(scriptContext, item));
			    }
		    }
		    return ret;
	    }

	    public RssFeedInformationScriptObject item(int index)
	    {
		    // The cast holds because only wrappers are stored.
		    return (RssFeedInformationScriptObject)GetItem(index);
	    }
    }
}
