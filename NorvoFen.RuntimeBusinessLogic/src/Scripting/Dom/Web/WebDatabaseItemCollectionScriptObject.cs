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
	/// Wraps the records of a database, one script object per record, in the source order.
	/// </summary>
	[ComVisible(true)]
	public class WebDatabaseItemCollectionScriptObject : BaseCollectionScriptObject
	{
		#region | Construction and assignment |

		private readonly WebDatabaseItemCollection _associatedObject;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="host">Host.</param>
		/// <param name="scriptContext">Script context.</param>
		/// <param name="associatedObject">Associated object caused by this script object.</param>

		public WebDatabaseItemCollectionScriptObject(IRuntimeBusinessLogicHost host, ScriptContext scriptContext, WebDatabaseItemCollection associatedObject) :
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

		private static IList convertArray(IRuntimeBusinessLogicHost host, ScriptContext scriptContext, IEnumerable<WebDatabaseItem> associatedObject)
		{
			// The conversion runs before the base constructor, so the items exist as soon as the
			// wrapper does.
			ArrayList result = new ArrayList();
			foreach (var webDatabaseItem in associatedObject)
				result.Add(new WebDatabaseItemScriptObject(host, scriptContext, webDatabaseItem));
			return result;
		}

		#endregion
		#region | GetItem() |

		/// <summary>
		/// Get item.
		/// </summary>
		/// <param name="index">Index.</param>
		/// <returns>Item.</returns>

		public WebDatabaseItemScriptObject GetItem(int index)
		{
			// A direct cast. Every element built by convertArray is of this type.
			return (WebDatabaseItemScriptObject)base[index];
		}

		#endregion
	}
}
