/*
 * Wraps a WebAssetCollection for scripts by turning each asset into the script object that matches
 * its concrete type, then handing that list to the base collection. The conversion runs once, in
 * the constructor, so the list holds the wrappers made at that moment. GetItem reads a wrapper
 * back by position and returns it under the common WebAssetScriptObject type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.RuntimeBusinessLogic.Scripting.Dom.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Files;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Folders;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Forms;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images;

namespace NorvoFen.RuntimeBusinessLogic.Scripting.Dom.Web
{
	[ComVisible(true)]
	public class WebAssetCollectionScriptObject : BaseCollectionScriptObject
	{
		#region | Construction and assignment |

		private readonly WebAssetCollection _associatedObject;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="host">Host.</param>
		/// <param name="scriptContext">Script context.</param>
		/// <param name="associatedObject">Associated object caused by this script object.</param>

		public WebAssetCollectionScriptObject(IRuntimeBusinessLogicHost host, ScriptContext scriptContext, WebAssetCollection associatedObject) :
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

		private static IList convertArray(IRuntimeBusinessLogicHost host, ScriptContext scriptContext, IEnumerable<WebAsset> associatedObject)
		{
			// An empty source collection yields an empty list, and the base collection then holds
			// no items.
			ArrayList result = new ArrayList();
			foreach (var webAsset in associatedObject)
			{
				// All four as-casts run before any test, and each yields null when the asset is
				// not of that type. The if-chain below takes the first non-null result in the
				// order file, image, folder, form, so an asset that passes more than one test gets
				// the wrapper of the earliest branch.
				WebFileAsset webFileAsset = webAsset as WebFileAsset;
				WebImageAsset webImageAsset = webAsset as WebImageAsset;
				WebFolderAsset webFolderAsset = webAsset as WebFolderAsset;
				WebFormAsset webFormAsset = webAsset as WebFormAsset;

				// An element that matches none of the four types throws InvalidCastException, and
				// so does a null element, since every cast of null gives null; either case aborts
				// the constructor.
				if (webFileAsset != null)
					result.Add(new WebFileAssetScriptObject(host, scriptContext, webFileAsset));
				else if (webImageAsset != null)
					result.Add(new WebImageAssetScriptObject(host, scriptContext, webImageAsset));
				else if (webFolderAsset != null)
					result.Add(new WebFolderAssetScriptObject(host, scriptContext, webFolderAsset));
				else if (webFormAsset != null)
					result.Add(new WebFormAssetScriptObject(host, scriptContext, webFormAsset));
				else
					throw new InvalidCastException();
			}
			return result;
		}

		#endregion
		#region | GetItem() |

		/// <summary>
		/// Get item.
		/// </summary>
		/// <param name="index">Index.</param>
		/// <returns>Item.</returns>

		public WebAssetScriptObject GetItem(int index)
		{
			// The explicit cast throws InvalidCastException if the stored item is not a
			// WebAssetScriptObject; the file, folder and form wrappers built above derive from it.
			return (WebAssetScriptObject)base[index];
		}

		#endregion
	}
}
