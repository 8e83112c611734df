using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.RuntimeBusinessLogic.Scripting.Dom.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images;

namespace NorvoFen.RuntimeBusinessLogic.Scripting.Dom.Web
{
	/// <summary>
	/// Wraps the image assets, for example those of one category, one script object per image.
	/// </summary>
	[ComVisible(true)]
	public class WebImageAssetCollectionScriptObject : BaseCollectionScriptObject
	{
		#region | Construction and assignment |

		private readonly WebImageAssetCollection _associatedObject;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="host">Host.</param>
		/// <param name="scriptContext">Script context.</param>
		/// <param name="associatedObject">Associated object caused by this script object.</param>

		public WebImageAssetCollectionScriptObject(IRuntimeBusinessLogicHost host, ScriptContext scriptContext, WebImageAssetCollection associatedObject) :
			base(host, scriptContext, convertArray(host, scriptContext, associatedObject))
		{
			_associatedObject = associatedObject;
		}

		/// <summary>
		/// Indexer. Allows access to the collection by means of an index. 
		/// </summary>

		public new WebImageAssetScriptObject this[int index]
		{
			// A direct cast. convertArray only adds WebImageAssetScriptObject items, so this holds
			// for every element.
			get { return (WebImageAssetScriptObject)base[index]; }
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

		private static IList convertArray(IRuntimeBusinessLogicHost host, ScriptContext scriptContext, IEnumerable<WebImageAsset> associatedObject)
		{
			// Keeps the order of the source. An empty category gives an empty list.
			ArrayList result = new ArrayList();
			foreach (var webImageAsset in associatedObject)
				result.Add(new WebImageAssetScriptObject(host, scriptContext, webImageAsset));
			return result;
		}

		#endregion
		#region | GetItem() |

		/// <summary>
		/// Get item.
		/// </summary>
		/// <param name="index">Index.</param>
		/// <returns>Item.</returns>

		public WebImageAssetScriptObject GetItem(int index)
		{
			return (WebImageAssetScriptObject)base[index];
		}

		#endregion
	}
}
