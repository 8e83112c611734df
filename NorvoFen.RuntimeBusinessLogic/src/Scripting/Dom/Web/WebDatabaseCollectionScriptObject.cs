using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.RuntimeBusinessLogic.Scripting.Dom.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Databases;

namespace NorvoFen.RuntimeBusinessLogic.Scripting.Dom.Web
{
	/// <summary>
	/// Wraps a database collection, holding simplified script objects in the source order.
	/// </summary>
	[ComVisible(true)]
	public class WebDatabaseCollectionScriptObject : BaseCollectionScriptObject
	{
		#region | Construction and assignment |

		private readonly WebDatabaseCollection _associatedObject;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="host">Host.</param>
		/// <param name="scriptContext">Script context.</param>
		/// <param name="associatedObject">Associated object caused by this script object.</param>

		public WebDatabaseCollectionScriptObject(IRuntimeBusinessLogicHost host, ScriptContext scriptContext, WebDatabaseCollection associatedObject) :
			base(host, scriptContext, convertArray(host, scriptContext, associatedObject))
		{
			_associatedObject = associatedObject;
		}

		/// <summary>
		/// Name used when this class is mapped to JScript.
		/// </summary>

		public override string NameForScript
		{
			get { return String.Empty; }
		}

		#endregion
		#region | Private methods |

		/// <summary>
		/// Convert array.
		/// </summary>
		/// <param name="host">Host.</param>
		/// <param name="scriptContext">Script context.</param>
		/// <param name="associatedObject">Associated object caused by this script object.</param>
		/// <returns>Array with simplfied script objects.</returns>

		private static IList convertArray(IRuntimeBusinessLogicHost host, ScriptContext scriptContext, IEnumerable<WebDatabase> associatedObject)
		{
			// Each database is wrapped once, at construction. An empty source gives an empty list.
			ArrayList result = new ArrayList();
			foreach (var webDatabase in associatedObject)
				result.Add(new SimplifiedWebDatabaseScriptObject(host, scriptContext, webDatabase));
			return result;
		}

		#endregion
	}
}
