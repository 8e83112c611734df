/*
 * Exposes a stored web asset to scripts through a COM-visible wrapper. Every property reads
 * through to the wrapped asset at the moment it is called, so scripts see current values. Store
 * and Delete hand the script context's store information to the asset. Concrete subclasses pass in
 * their own asset through the protected constructor.
 */
using System;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Base;
using NorvoFen.RuntimeBusinessLogic.Scripting.Dom.Base;
using System.Runtime.InteropServices;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets;
using NorvoFen.CommonInterfaces;
namespace NorvoFen.RuntimeBusinessLogic.Scripting.Dom.Web
{
    [ComVisible(true)]
    abstract public class WebAssetScriptObject : BaseScriptObject
    {
        #region Construction.
        /// <summary>
        /// Set once by the constructor and never checked for null, so a null asset only fails when
        /// a member is first read.
        /// </summary>
        readonly WebAsset _associatedObject;

        protected WebAssetScriptObject(IRuntimeBusinessLogicHost host, ScriptContext scriptContext,
            WebAsset associatedObject)
            : base(host, scriptContext)
        {
            _associatedObject = associatedObject;
        }
        #endregion

        #region Public methods and properties.
        public bool IsEmpty
        {
            get
            {
                return this._associatedObject.IsEmpty;
            }
        }

        public StringStringDictionary DynamicSettings { get { return this._associatedObject.DynamicSettings; } }

        public WebAssetCategoryScriptObject Category
        {
            get
            {
                WebAssetCategory cat = _associatedObject.Category;
                // A new wrapper is built on each read, so two reads give distinct objects for the
                // same category; no category gives null.
                return (cat != null) ? new WebAssetCategoryScriptObject(Host, RealScriptContext,
                    cat) : null;
            }
        }
        #endregion

        #region IScriptExtensionObject Member
        public int ID
        {
            get { return _associatedObject.ID; }
        }

        public string Name
        {
            get { return _associatedObject.Name; }
        }

        public string Description
        {
            // The description is computed against the project folder of the script context's
            // current page, so reading it needs a context page to be set.
            get { return _associatedObject.GetDynamicDescription(RealScriptContext.ContextPage.ProjectFolder); }
        }

        public DateTime CreateDate
        {
            get { return _associatedObject.CreateDate; }
        }

        public DateTime ModifyDate
        {
            get { return _associatedObject.ModifyDate; }
        }

        public void Store()
        {
            // Store and Delete use the context's store information, so the change belongs to the
            // same store context as the rest of the running script.
            _associatedObject.Store(RealScriptContext.ContextStoreInformation);
        }

        public void Delete()
        {
            _associatedObject.Delete(RealScriptContext.ContextStoreInformation);
        }

        public string ObjectID
        {
            get { return _associatedObject.ObjectID; }
        }

        public int CategoryID
        {
            get { return _associatedObject.CategoryID; }
        }

        public string VisualPath
        {
            get { return _associatedObject.VisualPath; }
        }

        public string CategoryName
        {
            get { return _associatedObject.CategoryName; }
        }

        public Guid UniqueID
        {
            get { return _associatedObject.UniqueID; }
        }
        #endregion
    }
}
