/*
 * Exposes a project folder to scripts under the name CurrentProjectFolder, reusing every page
 * member of WebPageScriptObject and adding the folder's build, publish and bad-URL fields.
 */
using System;
using System.Runtime.InteropServices;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.AppHost;

namespace NorvoFen.RuntimeBusinessLogic.Scripting.Dom.Web
{
    [ComVisible(true)]
    public class WebProjectFolderScriptObject : WebPageScriptObject
    {
        #region Private members

        /// <summary>
        /// A typed copy of the folder passed to the base, so folder-only fields can be read without
        /// a cast.
        /// </summary>
        private readonly WebProjectFolder _associatedObject;

        #endregion

        #region Constructors

        public WebProjectFolderScriptObject(IRuntimeBusinessLogicHost host, ScriptContext scriptContext, WebProjectFolder associatedObject)
            : base(host, scriptContext, associatedObject)
        {
            _associatedObject = associatedObject;
        }

        #endregion

        #region Script accessible properties

        /// <summary>
        /// Replaces CurrentPage; the base's CurrentItem alternative name is inherited unchanged.
        /// </summary>
        public override string NameForScript
        {
            get { return "CurrentProjectFolder"; }
        }

        public override WebProjectFolderScriptObject ProjectFolder
        {
            get
            {
                // A folder is its own project folder, so this object is returned instead of a new
                // simplified wrapper.
                return this;
            }
        }

        public DateTime BuildDate
        {
            get
            {
                return this._associatedObject.BuildDate;
            }
        }

        public DateTime PublishDate
        {
            get
            {
                return this._associatedObject.PublishDate;
            }
        }

        public string BadUrlAddress
        {
            get { return this._associatedObject.BadUrlAddress; }
        }

        public string BadUrlTarget
        {
            get { return this._associatedObject.BadUrlTarget; }
        }

        public bool BadUrlNoFollow
        {
            get { return this._associatedObject.BadUrlNoFollow; } 
        }

        /// <summary>
        /// Gives code in this assembly typed access to the wrapped folder, alongside the base's
        /// WebPage-typed accessor.
        /// </summary>
        internal WebProjectFolder AssociatedObject
        {
            get { return this._associatedObject; }
        }

        #endregion
    }
}
