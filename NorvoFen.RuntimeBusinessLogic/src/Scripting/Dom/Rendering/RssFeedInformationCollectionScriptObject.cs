/*
 * Exposes a collection of RSS feed entries to scripts. Before the base constructor runs,
 * convertArray wraps every RssFeedInformation in its own RssFeedInformationScriptObject, so the
 * base collection holds script objects rather than the raw entries. The raw collection is also
 * kept in a field.
 */
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.RuntimeBusinessLogic.Rendering.Rss;
using NorvoFen.RuntimeBusinessLogic.Scripting.Dom.Base;

namespace NorvoFen.RuntimeBusinessLogic.Scripting.Dom.Rendering
{
    [ComVisible(true)]
    public class RssFeedInformationCollectionScriptObject : BaseCollectionScriptObject
    {
        private readonly RssFeedInformationCollection _associatedObject;

        public RssFeedInformationCollectionScriptObject(IRuntimeBusinessLogicHost host, ScriptContext scriptContext, RssFeedInformationCollection associatedObject) : base(host, scriptContext, convertArray(host, scriptContext, associatedObject))
        {
            _associatedObject = associatedObject;
        }

        public override string NameForScript
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// Static because it is called in the base-constructor argument, before the instance
        /// exists; an empty input gives an empty list, and every wrapper shares the given host and
        /// script context.
        /// </summary>
        private static IList convertArray(IRuntimeBusinessLogicHost host, ScriptContext scriptContext, IEnumerable<RssFeedInformation> associatedObject)
        {
            ArrayList al = new ArrayList();
            foreach (RssFeedInformation rssFeedInformation in associatedObject)
            {
                al.Add(new RssFeedInformationScriptObject(host, scriptContext, rssFeedInformation));
            }
            return al;
        }
    }
}
