/*
 * Wraps a WebDatabaseItem for scripts under the script name CurrentDatabaseItem. It exposes the
 * item's flags and IDs, its owning database as a SimplifiedWebDatabaseScriptObject, and its values
 * as a StringObjectDictionary.
 */
using System.Runtime.InteropServices;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.RuntimeBusinessLogic.Scripting.Dom.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Databases;

namespace NorvoFen.RuntimeBusinessLogic.Scripting.Dom.Web
{
	[ComVisible(true)]
	public class WebDatabaseItemScriptObject : BaseScriptObject
	{
		#region | Construction and assignment |

		private readonly WebDatabaseItem _associatedObject;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="host">Host.</param>
		/// <param name="scriptContext">Script context.</param>
		/// <param name="associatedObject">Associated object caused by this script object.</param>

		public WebDatabaseItemScriptObject(IRuntimeBusinessLogicHost host, ScriptContext scriptContext, WebDatabaseItem associatedObject) :
			base(host, scriptContext)
		{
			_associatedObject = associatedObject;
		}

		/// <summary>
		/// Name used when this class is mapped to JScript.
		/// </summary>

		public override string NameForScript
		{
			get { return "CurrentDatabaseItem"; }
		}

		#endregion
		#region | Get/set methods |

		public bool IsEmpty
		{
			get { return _associatedObject.IsEmpty; }
		}

		public SimplifiedWebDatabaseScriptObject Database
		{
			get
			{
				// Null when the item has no database; otherwise a new simplified wrapper is made
				// on each read.
				WebDatabase webDatabase = _associatedObject.Database;
				return
					webDatabase != null ?
					new SimplifiedWebDatabaseScriptObject(Host, RealScriptContext, webDatabase) :
					null;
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
			// A new StringObjectDictionary is constructed from the item's Values on every read, so
			// two reads return different dictionary objects.
			get { return new StringObjectDictionary(_associatedObject.Values); }
		}

		#endregion
	}
}
