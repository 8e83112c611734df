using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.RuntimeBusinessLogic.Scripting.Dom.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Common;

namespace NorvoFen.RuntimeBusinessLogic.Scripting.Dom.Web
{
	/// <summary>
	/// Wraps the items of a page, choosing the script type of each item through a factory.
	/// </summary>
	[ComVisible(true)]
	public class WebPageItemCollectionScriptObject : BaseCollectionScriptObject
	{
		#region | Construction and assignment |

		private readonly WebPageItemCollection _associatedObject;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="host">Host.</param>
		/// <param name="scriptContext">Script context.</param>
		/// <param name="associatedObject">Associated object caused by this script object.</param>

		public WebPageItemCollectionScriptObject(IRuntimeBusinessLogicHost host, ScriptContext scriptContext, WebPageItemCollection associatedObject) :
			base(host, scriptContext, convertArray(host, scriptContext, associatedObject))
		{
			_associatedObject = associatedObject;
		}

		/// <summary>
		/// Indexer. Allows access to the collection by means of an index. 
		/// </summary>

		public new WebPageItemScriptObject this[int index]
		{
			// A direct cast. An element the factory returns as another type would throw here.
			get { return (WebPageItemScriptObject)base[index]; }
		}

		/// <summary>
		/// Name used when this class is mapped to JScript.
		/// </summary>

		public override string NameForScript
		{
			get { return string.Empty; }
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

		private static IList convertArray(IRuntimeBusinessLogicHost host, ScriptContext scriptContext, IEnumerable<WebPageItem> associatedObject)
		{
			ArrayList result = new ArrayList();
			// Construct decides the concrete wrapper for each item, so the list may mix
			// subclasses.
			foreach (var webPageItem in associatedObject)
				result.Add(WebPageItemScriptObject.Construct(host, scriptContext, webPageItem));
			return result;
		}

		#endregion
		#region | GetItem() |

		/// <summary>
		/// Get item.
		/// </summary>
		/// <param name="index">Index.</param>
		/// <returns>Item.</returns>

		public WebPageItemScriptObject GetItem(int index)
		{
			return (WebPageItemScriptObject)base[index];
		}

		#endregion
	}
}
