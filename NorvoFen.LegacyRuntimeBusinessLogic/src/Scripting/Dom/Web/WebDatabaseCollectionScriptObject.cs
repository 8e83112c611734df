/*
 * Script collection of web databases, each wrapped as a SimplifiedWebDatabaseScriptObject when the
 * collection is built. It adds no typed GetItem, so scripts read elements only through the base
 * collection members.
 */
#region

using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Scripting.Dom.Base;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Databases;

#endregion

namespace NorvoFen.LegacyRuntimeBusinessLogic.Scripting.Dom.Web
{
	[ComVisible(true)]
	public class WebDatabaseCollectionScriptObject : BaseCollectionScriptObject
	{
		private readonly WebDatabaseCollection _associatedObject;

		public WebDatabaseCollectionScriptObject(IRuntimeBusinessLogicHost host, ScriptContext scriptContext, WebDatabaseCollection associatedObject)
			: base(host, scriptContext, convertArray(host, scriptContext, associatedObject))
		{
			this._associatedObject = associatedObject;
		}

		public override string NameForScript
		{
			get { return string.Empty; }
		}

		/// <summary>
		/// Konvertiert eine typisierte Collection in eine Javascript-verträgliche Collection
		/// </summary>
		private static IList convertArray(IRuntimeBusinessLogicHost host, ScriptContext scriptContext, IEnumerable<WebDatabase> associatedObject)
		{
			var list = new ArrayList();
			// The list is built before the base constructor runs and holds a snapshot of the
			// databases at that moment; a null source throws here.
			foreach (var a in associatedObject) list.Add(new SimplifiedWebDatabaseScriptObject(host, scriptContext, a));
			return list;
		}
	}
}
