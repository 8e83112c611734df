/*
 * Lets scripts find an image asset in a WebAssetManager in three ways: by numeric ID, by unique ID
 * or by object ID. Each lookup returns a new WebImageAssetScriptObject, or null when nothing is
 * found. Three matching helpers reuse those lookups and return the asset's Description run through
 * PathHelper.HtmlEncode. When the lookup returns null, they return an empty string instead.
 */
using System.Runtime.InteropServices;
using Ralvenor.VoyagerLibrary.Common.IO;
using Ralvenor.VoyagerLibrary.Data.Caching;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.RuntimeBusinessLogic.Scripting.Dom.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images;

namespace NorvoFen.RuntimeBusinessLogic.Scripting.Dom.Web
{
	[ComVisible(true)]
	public class WebAssetManagerScriptObject : BaseScriptObject
	{
		#region | Construction and assignment |

		private readonly WebAssetManager _associatedObject;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="host">Host.</param>
		/// <param name="scriptContext">Script context.</param>
		/// <param name="associatedObject">Associated object caused by this script object.</param>

		public WebAssetManagerScriptObject(IRuntimeBusinessLogicHost host, ScriptContext scriptContext, WebAssetManager associatedObject) :
			base(host, scriptContext)
		{
			_associatedObject = associatedObject;
		}

		/// <summary>
		/// Name used when this class is mapped to JScript.
		/// </summary>

		public override string NameForScript
		{
			get { return string.Empty; }
		}

		#endregion
		#region | Retrieve methods |

		public WebImageAssetScriptObject GetImageAssetByID(int id)
		{
			// Only the numeric-ID lookup passes DataCacheUsage.UseMemoryCacheIfAvailable; the
			// unique-ID and object-ID lookups call the manager without a cache option.
			WebImageAsset result =
				_associatedObject.
				GetImageAssetByID(id, DataCacheUsage.UseMemoryCacheIfAvailable);

			// A missing asset reaches the script as null, not as an empty wrapper, so callers have
			// to test the result before using it.
			return result != null ?
				new WebImageAssetScriptObject(Host, RealScriptContext, result) :
				null;
		}

		public WebImageAssetScriptObject GetImageAssetByUniqueID(string uniqueID)
		{
			WebImageAsset result =
				_associatedObject.
				GetImageAssetByUniqueID(uniqueID);

			return result != null ?
				new WebImageAssetScriptObject(Host, RealScriptContext, result) :
				null;
		}

		public WebImageAssetScriptObject GetImageAssetByObjectID(string objectID)
		{
			WebImageAsset result =
				_associatedObject.
				GetImageAssetByObjectID(objectID);

			return result != null ?
				new WebImageAssetScriptObject(Host, RealScriptContext, result) :
				null;
		}

		#endregion
		#region | Custom methods |

		public string GetImageAssetDescriptionByID(int imageAssetID)
		{
			WebImageAssetScriptObject imageAsset =
				GetImageAssetByID(imageAssetID);

			// Because this goes through GetImageAssetByID, it uses the same memory-cache option.
			// An unknown ID gives the caller an empty string rather than null.
			if (imageAsset != null)
				return PathHelper.HtmlEncode(imageAsset.Description);
			else
				return string.Empty;
		}

		public string GetImageAssetDescriptionByUniqueID(string imageAssetUniqueID)
		{
			WebImageAssetScriptObject imageAsset =
				GetImageAssetByUniqueID(imageAssetUniqueID);

			if (imageAsset != null)
				return PathHelper.HtmlEncode(imageAsset.Description);
			else
				return string.Empty;
		}

		public string GetImageAssetDescriptionByObjectID(string imageAssetObjectID)
		{
			WebImageAssetScriptObject imageAsset =
				GetImageAssetByObjectID(imageAssetObjectID);

			if (imageAsset != null)
				return PathHelper.HtmlEncode(imageAsset.Description);
			else
				return string.Empty;
		}

		#endregion
	}
}
