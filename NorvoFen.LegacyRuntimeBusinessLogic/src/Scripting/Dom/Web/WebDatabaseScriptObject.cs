/*
 * Exposes a web database page item to scripts under the name CurrentDatabase, adding its grid
 * template name and its items to what the base wrapper already offers. The wrapped database is
 * stored in a readonly field set once by the constructor, and every property reads through it
 * live.
 */
using System.Runtime.InteropServices;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Databases;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles.FieldDefinitions;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Scripting.Dom.Web
{
    [ComVisible(true)]
    public class WebDatabaseScriptObject: SimplifiedWebPageItemScriptObject
    {
        #region *** Constructors ***

        /// <summary>
        /// Kept alongside the base class's reference so database-specific members can be read
        /// without casting the base item.
        /// </summary>
        readonly WebDatabase _associatedObject;

        public WebDatabaseScriptObject(IRuntimeBusinessLogicHost host, ScriptContext scriptContext,
            WebDatabase associatedObject) : base(host, scriptContext, associatedObject)
        {
            _associatedObject = associatedObject;
        }

        #endregion
        #region *** Script properties ***

        public override string NameForScript
        {
            get
            {
                return "CurrentDatabase";
            }
        }
        public string GridTemplateName
        {
            get
            {
                return _associatedObject.GridTemplateName;
            }
        }
        public WebDatabaseItemCollectionScriptObject Items
        {
            get
            {
                // A new collection wrapper is built on every read, so two reads of Items yield two
                // distinct wrapper objects over the same underlying item collection.
                return new WebDatabaseItemCollectionScriptObject(Host, RealScriptContext, _associatedObject.Items);
            }
        }
        public int ItemsCount
        {
            get
            {
                // The count is taken through Items, so each read of ItemsCount also builds a fresh
                // collection wrapper just to ask it for Count.
                var items = Items;

                if (items != null)
                {
                    return items.Count;
                }
                else
                {
                    return 0;
                }
            }
        }

        #endregion
    }
}
