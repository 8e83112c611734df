/*
 * Exposes a web database page item to scripts as a COM-visible object named "CurrentDatabase". It
 * passes through the grid template name and wraps the database's items in a script collection,
 * which the count reads through.
 */
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Databases;

namespace NorvoFen.RuntimeBusinessLogic.Scripting.Dom.Web {
    [System.Runtime.InteropServices.ComVisible(true)]
    public class WebDatabaseScriptObject : SimplifiedWebPageItemScriptObject {

        /// <summary>
        /// Typed reference to the database, kept so its own members can be read without casting the
        /// base's item.
        /// </summary>
        WebDatabase _associatedObject;
        
        public WebDatabaseScriptObject(IRuntimeBusinessLogicHost host, ScriptContext scriptContext, WebDatabase associatedObject)
            : base(host, scriptContext, associatedObject) {
            _associatedObject = associatedObject;
        }         
      
        public override string NameForScript {
            get {
                return "CurrentDatabase";
            }
        }

        public string GridTemplateName {
            get {
                return _associatedObject.GridTemplateName;
            }
        }
        public WebDatabaseItemCollectionScriptObject Items { 
            get {                 
                // Each read builds a new wrapper over the current items.
                return new WebDatabaseItemCollectionScriptObject(Host, RealScriptContext, _associatedObject.Items);                
            } 
        }
        public int ItemsCount
        {
            get
            {
                // Counting goes through Items, so every call allocates a wrapper.
                var items = Items;
                if(items != null){ 
                    return items.Count;    
                }
                return 0;
            }
        }
    }
}
