/*
 * Database wrapper for the simplified script family that adds no members of its own and passes
 * host, script context and database straight to WebDatabaseScriptObject.
 */
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Databases;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Scripting.Dom.Web
{
	[System.Runtime.InteropServices.ComVisible(true)]
	public class SimplifiedWebDatabaseScriptObject : WebDatabaseScriptObject
	{
		#region Constructors

		public SimplifiedWebDatabaseScriptObject(AppHost.IRuntimeBusinessLogicHost host, ScriptContext scriptContext, Webbing.PageItems.Databases.WebDatabase associatedObject)
			: base(host, scriptContext, associatedObject)
		{
		}

		#endregion


	}
}
