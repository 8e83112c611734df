/*
 * Exposes a WebAsset to scripts as a COM-visible wrapper. Most properties read straight through to
 * the wrapped asset, while Description, Store and Delete also pass along values taken from the
 * script context. Subclasses supply the concrete asset through the protected constructor.
 */
using System;
using System.Runtime.InteropServices;
using NorvoFen.CommonInterfaces;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Scripting.Dom.Base;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets.Base;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Scripting.Dom.Web
{
    [ComVisible(true)]

    public abstract class WebAssetScriptObject:BaseScriptObject

    {

        /// <summary>
        /// The wrapped asset is set once and read by every member with no null check.
        /// </summary>
        private readonly WebAsset _associatedObject;

        protected WebAssetScriptObject(IRuntimeBusinessLogicHost host,ScriptContext scriptContext,WebAsset associatedObject):base(host,scriptContext)
        {
            _associatedObject=associatedObject;

        }

        public bool IsEmpty => _associatedObject.IsEmpty;

        public StringStringDictionary DynamicSettings => _associatedObject.DynamicSettings;

        public WebAssetCategoryScriptObject Category
        {
            get
            {
                var realCategory = _associatedObject.Category;
                // A new wrapper is built on each read, so two reads give two distinct objects. A
                // null category gives null instead of a wrapper.
                return realCategory!=null ? new WebAssetCategoryScriptObject(Host, RealScriptContext, realCategory) : null;
            }
        }

        public int ID => _associatedObject.ID;

        public string Name => _associatedObject.Name;

        /// <summary>
        /// The description is resolved against the project folder of the context page, so this read
        /// needs a script context that has a ContextPage.
        /// </summary>
        public string Description => _associatedObject.GetDynamicDescription(RealScriptContext.ContextPage.ProjectFolder);

        public DateTime CreateDate => _associatedObject.CreateDate;

        public DateTime ModifyDate => _associatedObject.ModifyDate;

        public string ObjectID => _associatedObject.ObjectID;

        public int CategoryID => _associatedObject.CategoryID;

        public string VisualPath => _associatedObject.VisualPath;

        public string CategoryName => _associatedObject.CategoryName;

        public Guid UniqueID => _associatedObject.UniqueID;

        public void Store()
        {
            // Store and Delete both hand over the context's store information, so the write runs
            // with the script's store settings.
            _associatedObject.Store(RealScriptContext.ContextStoreInformation);
        }

        public void Delete()
        {
            _associatedObject.Delete(RealScriptContext.ContextStoreInformation);
        }
    }
}
