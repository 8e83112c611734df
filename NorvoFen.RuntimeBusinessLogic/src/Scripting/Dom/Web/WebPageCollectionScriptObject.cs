using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.RuntimeBusinessLogic.Scripting.Dom.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;

namespace NorvoFen.RuntimeBusinessLogic.Scripting.Dom.Web
{
	/// <summary>
	/// Wraps a page collection. The elements are simplified page script objects.
	/// </summary>
	[ComVisible(true)]
	public class WebPageCollectionScriptObject : BaseCollectionScriptObject
	{
		#region | Construction and assignment |

		private readonly WebPageCollection _associatedObject;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="host">Host.</param>
		/// <param name="scriptContext">Script context.</param>
		/// <param name="associatedObject">Associated object caused by this script object.</param>

		public WebPageCollectionScriptObject(IRuntimeBusinessLogicHost host, ScriptContext scriptContext, WebPageCollection associatedObject) :
			base(host, scriptContext, convertArray(host, scriptContext, associatedObject))
		{
			_associatedObject = associatedObject;
		}

		/// <summary>
		/// Indexer. Allows access to the collection by means of an index. 
		/// </summary>

		public new WebPageScriptObject this[int index]
		{
			// The elements are SimplifiedWebPageScriptObject, so this cast succeeds only where
			// that type derives from WebPageScriptObject.
			get { return (WebPageScriptObject)base[index]; }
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

		private static IList convertArray(IRuntimeBusinessLogicHost host, ScriptContext scriptContext, IEnumerable<WebPage> associatedObject)
		{
			ArrayList result = new ArrayList();
			// Each page is wrapped once, at construction. Changes to the source after that are not
			// seen.
			foreach (var webPage in associatedObject)
				result.Add(new SimplifiedWebPageScriptObject(host, scriptContext, webPage));
			return result;
		}

		#endregion
		#region | GetItem() |

		/// <summary>
		/// Get item.
		/// </summary>
		/// <param name="index">Index.</param>
		/// <returns>Item.</returns>

		public WebPageScriptObject GetItem(int index)
		{
			return (WebPageScriptObject)base[index];
		}

		#endregion
	}
}
