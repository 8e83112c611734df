/*
 * Exposes one database record of a web page item to scripts under the name "CurrentDatabaseItem",
 * forwarding each read to the wrapped WebDatabaseItem. Values are read from that item at call
 * time, so scripts see its current state. The Database property builds a fresh script wrapper on
 * every access.
 */
using System.Runtime.InteropServices;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Scripting.Dom.Base;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Databases;
using NorvoFen.CommonInterfaces;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Scripting.Dom.Web
{
    [ComVisible(true)]
    public class WebDatabaseItemScriptObject : BaseScriptObject
    {
        private readonly WebDatabaseItem _associatedObject;

        public WebDatabaseItemScriptObject(IRuntimeBusinessLogicHost host, ScriptContext scriptContext, WebDatabaseItem associatedObject)
            : base(host, scriptContext)
        {
            _associatedObject = associatedObject;
        }

        public override string NameForScript
        {
            get { return "CurrentDatabaseItem"; }
        }

        public bool IsEmpty { get { return _associatedObject.IsEmpty; } }

        public SimplifiedWebDatabaseScriptObject Database
        {
            get
            {
                // The owning database is wrapped only when the item has one; otherwise scripts get
                // null and must check before using it.
                var dbo=_associatedObject.Database;
                if (dbo!=null)
                {
                    return new SimplifiedWebDatabaseScriptObject(Host,RealScriptContext,dbo);
                }
                
                return null;
            }
        }

        public int DatabaseID
        {
            get { return _associatedObject.DatabaseID; }
        }
        public int ID
        {
            get { return _associatedObject.ID; }
        }

        public StringObjectDictionary Values
        {
            get
            {
                // A new dictionary wrapper is built on every read of Values.
                return new StringObjectDictionary(_associatedObject.Values);
            }
        }
    }
}
