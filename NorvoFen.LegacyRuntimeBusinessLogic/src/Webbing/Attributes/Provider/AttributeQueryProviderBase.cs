/*
 * Keeps the web project given at construction and exposes it read-only to subclasses. Subclasses
 * implement the lookups: one attribute by name, with or without a page; a batch of non-inherited
 * attributes for several names on one page; and all attributes with a name, optionally narrowed by
 * page IDs.
 */
using System.Collections.Generic;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using Ralvenor.VoyagerLibrary.Tools;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Attributes.Provider
{
    /// <summary>
    /// Base class for attribute lookups within a single project; Reset lets an implementation
    /// discard whatever it holds between queries.
    /// </summary>
    internal abstract class AttributeQueryProviderBase
    {
        /// <summary>
        /// Set only by the constructor and never reassigned; no null check is made.
        /// </summary>
        private readonly WebProject _webProject;

        protected AttributeQueryProviderBase(WebProject webProject)
        {
            _webProject = webProject;
        }

        protected WebProject WebProject
        {
            get { return _webProject; }
        }

        internal abstract WebAttribute GetAttributeByName(string name);
        internal abstract WebAttribute GetAttributeByName(string name, WebPage page);
        /// <summary>
        /// Takes several names at once, so one call can fetch a batch of attributes for the same
        /// page.
        /// </summary>
        internal abstract WebAttributeCollection GetNonInheritedAttributesByNames(ICollection<string> attributeNames, WebPage page);
        internal abstract void Reset();

        public abstract WebAttributeCollection GetAllAttributesWithName(string name);
        public abstract WebAttributeCollection GetAllAttributesWithName(IEnumerable<int> pageIDs, string name);
    }
}
