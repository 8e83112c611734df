/*
 * Script-facing wrappers for paragraph data: two collections that turn each paragraph or paragraph
 * column into its script object when they are built, and a wrapper around WebAttributeManager.
 * Each collection converts its items in a static helper inside the base-constructor call, because
 * the base constructor copies the converted list in. The attribute wrapper forwards every call to
 * the manager. It unwraps any WebPageScriptObject argument to its AssociatedObject and wraps
 * attribute results in new script objects built from Host and RealScriptContext.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Grids;
using NorvoFen.LegacyRuntimeBusinessLogic.Scripting.Dom.Base;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Attributes;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Common;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Paragraphs;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Scripting.Dom.Web {
    [ComVisible(true)]
    public class WebParagraphColumnCollectionScriptObject : BaseCollectionScriptObject {
        private readonly WebParagraphColumnCollection _associatedObject;

        /// <summary>
        /// Conversion runs inside the base-constructor call, so the wrappers exist before this body
        /// stores the source collection. The list the base receives holds only
        /// WebParagraphColumnScriptObject items, which the indexer and GetItem cast back to.
        /// </summary>
        public WebParagraphColumnCollectionScriptObject(IRuntimeBusinessLogicHost host, ScriptContext scriptContext,
            WebParagraphColumnCollection associatedObject)
            : base(host, scriptContext, convertArray(host, scriptContext, associatedObject)) {
            _associatedObject = associatedObject;
        }

        /// <summary>
        /// Hides the ArrayList indexer with a typed, get-only one; an index outside 0 to Count-1
        /// throws ArgumentOutOfRangeException from ArrayList.
        /// </summary>
        public WebParagraphColumnScriptObject this[int index] {
            get { return (WebParagraphColumnScriptObject) base[index]; }
        }

        public override string NameForScript {
            get { return String.Empty; }
        }

        /// <summary>
        /// Builds one new WebParagraphColumnScriptObject per column, in enumeration order. For
        /// example, three columns give a three-item list, and an empty collection gives an empty
        /// list, so the base adds nothing. A null collection throws NullReferenceException in the
        /// foreach.
        /// </summary>
        private static IList convertArray(IRuntimeBusinessLogicHost host, ScriptContext scriptContext,
            IEnumerable<WebParagraphColumn> associatedObject) {
            ArrayList arr = new ArrayList();

            foreach (WebParagraphColumn column in associatedObject) {
                arr.Add(new WebParagraphColumnScriptObject(host, scriptContext, column));
            }
            return arr;
        }

        /// <summary>
        /// Same typed lookup as the indexer, offered as an ordinary method.
        /// </summary>
        public WebParagraphColumnScriptObject GetItem(int index) {
            return (WebParagraphColumnScriptObject) base[index];
        }
    }

    [ComVisible(true)]
    public class WebParagraphCollectionScriptObject : BaseCollectionScriptObject {
        private readonly WebParagraphCollection _associatedObject;

        /// <summary>
        /// Same pattern as the column collection: convertArray wraps the paragraphs before the base
        /// constructor copies them in.
        /// </summary>
        public WebParagraphCollectionScriptObject(IRuntimeBusinessLogicHost host, ScriptContext scriptContext,
            WebParagraphCollection associatedObject)
            : base(host, scriptContext, convertArray(host, scriptContext, associatedObject)) {
            _associatedObject = associatedObject;
        }

        public WebParagraphScriptObject this[int index] {
            get { return (WebParagraphScriptObject) base[index]; }
        }

        public override string NameForScript {
            get { return String.Empty; }
        }

        /// <summary>
        /// Creates one new WebParagraphScriptObject per paragraph, in enumeration order; an empty
        /// input yields an empty collection.
        /// </summary>
        private static IList convertArray(IRuntimeBusinessLogicHost host, ScriptContext scriptContext,
            IEnumerable<WebParagraph> associatedObject) {
            ArrayList arr = new ArrayList();

            foreach (WebParagraph para in associatedObject) {
                arr.Add(new WebParagraphScriptObject(host, scriptContext, para));
            }

            return arr;
        }

        /// <summary>
        /// Typed lookup equal to the indexer; an out-of-range index throws from ArrayList.
        /// </summary>
        public WebParagraphScriptObject GetItem(int index) {
            return (WebParagraphScriptObject) base[index];
        }
    }

    /// <summary>
    /// Each lookup here creates a new wrapper, so two calls for the same attribute return distinct
    /// objects.
    /// </summary>
    [ComVisible(true)]
    public class WebAttributeManagerScriptObject : BaseScriptObject {
        private readonly WebAttributeManager _associatedObject;

        public WebAttributeManagerScriptObject(IRuntimeBusinessLogicHost host, ScriptContext scriptContext,
            WebAttributeManager associatedObject)
            : base(host, scriptContext) {
            _associatedObject = associatedObject;
        }

        public override string NameForScript {
            get { return "WebAttributeManager"; }
        }

        /// <summary>
        /// String arrays from the manager are returned as they are, without wrapping.
        /// </summary>
        public string[] GetDistinctNames() {
            return _associatedObject.GetDistinctNames();
        }

        public string[] GetDistinctCategories() {
            return _associatedObject.GetDistinctCategories();
        }

        /// <summary>
        /// Passing null for page throws NullReferenceException when AssociatedObject is read; the
        /// same holds for every overload below that takes a page.
        /// </summary>
        public string[] GetDistinctCumulatedEffectiveCategories(
            WebPageScriptObject page) {
            return _associatedObject.GetDistinctCumulatedEffectiveCategories(page.AssociatedObject);
        }

        public string[] GetDistinctCategories(WebPageScriptObject page) {
            return _associatedObject.GetDistinctCategories(page.AssociatedObject);
        }

        /// <summary>
        /// Returns null when the manager finds no attribute with this id; otherwise returns a fresh
        /// WebAttributeScriptObject around it.
        /// </summary>
        public WebAttributeScriptObject GetAttributeByID(int id) {
            WebAttribute attribute = _associatedObject.GetAttributeByID(id);

            if (attribute != null) {
                return new WebAttributeScriptObject(Host, RealScriptContext, attribute);
            }
            return null;
        }

        public string LookupGlobalAttributeValue(string name) {
            return _associatedObject.LookupGlobalAttributeValue(name);
        }

        public WebAttributeScriptObject GetAttributeByName(string name) {
            WebAttribute attribute = _associatedObject.GetAttributeByName(name);

            if (attribute != null) {
                return new WebAttributeScriptObject(Host, RealScriptContext, attribute);
            }
            return null;
        }

        /// <summary>
        /// Page-scoped form of the name lookup; a null from the manager is passed on as null.
        /// </summary>
        public WebAttributeScriptObject GetAttributeByName(string name,
            WebPageScriptObject page) {
            WebAttribute attribute = _associatedObject.GetAttributeByName(name, page.AssociatedObject);

            if (attribute != null) {
                return new WebAttributeScriptObject(Host, RealScriptContext, attribute);
            }
            return null;
        }

        /// <summary>
        /// Wraps whatever the manager returns in a new WebAttributeCollectionScriptObject; the page
        /// and category overloads below follow the same pattern.
        /// </summary>
        public WebAttributeCollectionScriptObject GetAttributes() {
            return new WebAttributeCollectionScriptObject(Host, RealScriptContext,
                _associatedObject.GetAttributes());
        }

        public WebAttributeCollectionScriptObject GetAttributes(WebPageScriptObject page) {
            return
                new WebAttributeCollectionScriptObject(Host, RealScriptContext,
                    _associatedObject.GetAttributes(page.AssociatedObject));
        }

        public WebAttributeCollectionScriptObject GetAttributesByCategory(string category) {
            return
                new WebAttributeCollectionScriptObject(Host, RealScriptContext,
                    _associatedObject.GetAttributesByCategory(category));
        }

        public WebAttributeCollectionScriptObject GetAttributesByCategory(string category,
            WebPageScriptObject page) {
            return
                new WebAttributeCollectionScriptObject(Host, RealScriptContext,
                    _associatedObject.GetAttributesByCategory(category, page.AssociatedObject));
        }

        /// <summary>
        /// Calls the same manager method as LookupGlobalAttributeValue, so both give identical
        /// results.
        /// </summary>
        public string GetGlobalAttribute(string name) {
            return _associatedObject.LookupGlobalAttributeValue(name);
        }

        public string GetPageAttribute(WebPageScriptObject page, string name) {
            return _associatedObject.GetPageAttribute(page.AssociatedObject, name);
        }

        /// <summary>
        /// The Deep methods pass the unwrapped page to the manager's matching Deep methods; the
        /// category form also passes the category.
        /// </summary>
        public WebAttributeCollectionScriptObject GetAllAttributesDeep(WebPageScriptObject webPage) {
            return new WebAttributeCollectionScriptObject(Host, RealScriptContext, _associatedObject.GetAllAttributesDeep(webPage.AssociatedObject));
        }

        public WebAttributeCollectionScriptObject GetAllAttributesByCategoryDeep(string category, WebPageScriptObject webPage) {
            return new WebAttributeCollectionScriptObject(Host, RealScriptContext, _associatedObject.GetAllAttributesByCategoryDeep(category, webPage.AssociatedObject));
        }
    }
}
