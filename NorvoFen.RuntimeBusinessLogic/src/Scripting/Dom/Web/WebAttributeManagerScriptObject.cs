/*
 * Exposes a WebAttributeManager to scripts by forwarding each call to it and wrapping what comes
 * back. A single attribute becomes a WebAttributeScriptObject and an attribute list becomes a
 * WebAttributeCollectionScriptObject, each built with this object's host and RealScriptContext.
 * Strings and string arrays pass through unchanged. Overloads that take a WebPageScriptObject
 * unwrap it to its AssociatedObject, so a null page argument fails with a NullReferenceException
 * before the manager is reached.
 */
using System.Runtime.InteropServices;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.RuntimeBusinessLogic.Scripting.Dom.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Attributes;

namespace NorvoFen.RuntimeBusinessLogic.Scripting.Dom.Web
{
    /// <summary>
    /// WebAttributeManager
    /// </summary>
    [ComVisible(true)]
    public class WebAttributeManagerScriptObject : BaseScriptObject
    {
        /// <summary>
        /// The manager that every member forwards to; it is set once in the constructor and never
        /// replaced.
        /// </summary>
        private readonly WebAttributeManager _associatedObject;

        public WebAttributeManagerScriptObject(IRuntimeBusinessLogicHost host, ScriptContext scriptContext,
                                               WebAttributeManager associatedObject)
            : base(host, scriptContext)
        {
            _associatedObject = associatedObject;
        }

        public override string NameForScript
        {
            get { return ("WebAttributeManager"); }
        }

        public string[] GetDistinctNames()
        {
            return _associatedObject.GetDistinctNames();
        }

        public string[] GetDistinctCategories()
        {
            return _associatedObject.GetDistinctCategories();
        }

        /// <summary>
        /// Same shape as GetDistinctCategories(page), but it calls the manager's cumulated
        /// effective variant with the page's underlying object and returns the array as is.
        /// </summary>
        public string[] GetDistinctCumulatedEffectiveCategories(WebPageScriptObject page)
        {
            return _associatedObject.GetDistinctCumulatedEffectiveCategories(page.AssociatedObject);
        }

        public string[] GetDistinctCategories(WebPageScriptObject page)
        {
            return (_associatedObject.GetDistinctCategories(page.AssociatedObject));
        }

        /// <summary>
        /// A missing attribute yields null rather than an empty wrapper, so scripts must test the
        /// result. A found attribute gets a new wrapper on every call.
        /// </summary>
        public WebAttributeScriptObject GetAttributeByID(int id)
        {
            WebAttribute attribute = _associatedObject.GetAttributeByID(id);
            if (attribute == null)
            {
                return null;
            }
            return new WebAttributeScriptObject(Host, RealScriptContext, attribute);
        }

        public string LookupGlobalAttributeValue(string name)
        {
            return _associatedObject.LookupGlobalAttributeValue(name);
        }

        public WebAttributeScriptObject GetAttributeByName(string name)
        {
            WebAttribute attribute = _associatedObject.GetAttributeByName(name);
            if (attribute == null)
            {
                return null;
            }
            return new WebAttributeScriptObject(Host, RealScriptContext, attribute);
        }

        /// <summary>
        /// Looks the name up through the manager with the page's underlying object, and maps a null
        /// lookup to null just like the overload without a page.
        /// </summary>
        public WebAttributeScriptObject GetAttributeByName(string name, WebPageScriptObject page)
        {
            WebAttribute attribute = _associatedObject.GetAttributeByName(name, page.AssociatedObject);
            if (attribute == null)
            {
                return null;
            }
            return new WebAttributeScriptObject(Host, RealScriptContext, attribute);
        }

        /// <summary>
        /// Each call builds a fresh collection wrapper from the manager's current result instead of
        /// caching one.
        /// </summary>
        public WebAttributeCollectionScriptObject GetAttributes()
        {
            return new WebAttributeCollectionScriptObject(Host, RealScriptContext, _associatedObject.GetAttributes());
        }

        public WebAttributeCollectionScriptObject GetAttributes(WebPageScriptObject page)
        {
            return
                new WebAttributeCollectionScriptObject(Host, RealScriptContext,
                                                       _associatedObject.GetAttributes(page.AssociatedObject));
        }

        public WebAttributeCollectionScriptObject GetAttributesByCategory(string category)
        {
            return
                new WebAttributeCollectionScriptObject(Host, RealScriptContext,
                                                       _associatedObject.GetAttributesByCategory(category));
        }

        public WebAttributeCollectionScriptObject GetAttributesByCategory(string category, WebPageScriptObject page)
        {
            return
                new WebAttributeCollectionScriptObject(Host, RealScriptContext,
                                                       _associatedObject.GetAttributesByCategory(category,
                                                                                                 page.AssociatedObject));
        }

        /// <summary>
        /// Gives the same result as LookupGlobalAttributeValue, since both pass the name to the
        /// manager's LookupGlobalAttributeValue.
        /// </summary>
        public string GetGlobalAttribute(string name)
        {
            return _associatedObject.LookupGlobalAttributeValue(name);
        }

        /// <summary>
        /// Takes the page first and the name second, the reverse of the other page overloads; the
        /// page is unwrapped before the call.
        /// </summary>
        public string GetPageAttribute(WebPageScriptObject page, string name)
        {
            return
                _associatedObject.GetPageAttribute(page.AssociatedObject, name);
        }

        /// <summary>
        /// The Deep variants call the manager's deep lookups with the page's underlying object and
        /// wrap the returned list the same way the shallow ones do.
        /// </summary>
        public WebAttributeCollectionScriptObject GetAllAttributesDeep(WebPageScriptObject webPage)
        {
            return
                new WebAttributeCollectionScriptObject(
                    Host, RealScriptContext, _associatedObject.GetAllAttributesDeep(webPage.AssociatedObject));
        }

        public WebAttributeCollectionScriptObject GetAllAttributesByCategoryDeep(string category,
                                                                                 WebPageScriptObject webPage)
        {
            return
                new WebAttributeCollectionScriptObject(Host, RealScriptContext,
                                                       _associatedObject.GetAllAttributesByCategoryDeep(
                                                           category, webPage.AssociatedObject));
        }
    }
}
