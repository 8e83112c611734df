/*
 * Script collection of the items of a web database. Each item is wrapped as a
 * WebDatabaseItemScriptObject when the collection is built, and GetItem returns one by position.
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
	public class WebDatabaseItemCollectionScriptObject : BaseCollectionScriptObject
	{
		private readonly WebDatabaseItemCollection _associatedObject;

		public WebDatabaseItemCollectionScriptObject(IRuntimeBusinessLogicHost host, ScriptContext scriptContext, WebDatabaseItemCollection associatedObject)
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
		private static IList convertArray(IRuntimeBusinessLogicHost host, ScriptContext scriptContext, IEnumerable<WebDatabaseItem> associatedObject)
		{
			var list = new ArrayList();
			// Uses full item wrappers rather than simplified ones. Wrapping is done once, so later
			// changes to the source collection do not reach this list.
			foreach (var a in associatedObject) list.Add(new WebDatabaseItemScriptObject(host, scriptContext, a));
			return list;
		}

		public WebDatabaseItemScriptObject GetItem(int index)
		{
			// Passes the index unchanged to the base indexer and hard-casts the element it
			// returns.
			return (WebDatabaseItemScriptObject) base[index];
		}
	}
}
