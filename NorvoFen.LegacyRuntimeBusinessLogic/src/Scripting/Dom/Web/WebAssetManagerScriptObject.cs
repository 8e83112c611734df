/*
 * Gives scripts access to image assets in the web asset manager, found by numeric ID, unique ID or
 * object ID. Each lookup wraps a found image in a new WebImageAssetScriptObject or returns null.
 * The description methods reuse these lookups and return the description HTML-encoded, or an empty
 * string when no image is found.
 */
#region

using System.Runtime.InteropServices;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Common.IO;
using Ralvenor.VoyagerLibrary.Data.Caching;
using NorvoFen.CommonInterfaces;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Scripting.Dom.Base;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets;

#endregion

namespace NorvoFen.LegacyRuntimeBusinessLogic.Scripting.Dom.Web
{
	[ComVisible(true)]
	public class WebAssetManagerScriptObject : BaseScriptObject
	{
		private readonly WebAssetManager _associatedObject;

		public WebAssetManagerScriptObject(IRuntimeBusinessLogicHost host, ScriptContext scriptContext, WebAssetManager associatedObject) : base(host, scriptContext)
		{
			this._associatedObject = associatedObject;
		}

		public override string NameForScript
		{
			get { return string.Empty; }
		}

		public WebImageAssetScriptObject GetImageAssetByID(int id)
		{
			// Only this lookup names a cache mode, using the cache and caching the result; the
			// unique-ID and object-ID lookups rely on the manager's own behaviour.
			var wia = this._associatedObject.GetImageAssetByID(id, DataCacheUsage.UseCacheAndCacheResult);
			if (wia != null)
			{
				return new WebImageAssetScriptObject(base.Host, RealScriptContext, wia);
			}
			return null;
		}

		public WebImageAssetScriptObject GetImageAssetByUniqueID(string uniqueID)
		{
			var wia = this._associatedObject.GetImageAssetByUniqueID(uniqueID);
			if (wia != null)
			{
				return new WebImageAssetScriptObject(base.Host, RealScriptContext, wia);
			}
			return null;
		}

		public WebImageAssetScriptObject GetImageAssetByObjectID(string objectID)
		{
			var wia = this._associatedObject.GetImageAssetByObjectID(objectID);
			if (wia != null)
			{
				return new WebImageAssetScriptObject(base.Host, RealScriptContext, wia);
			}
			return null;
		}

		public string GetImageAssetDescriptionByID(int imageAssetID)
		{
			WebImageAssetScriptObject wia = GetImageAssetByID(imageAssetID);
			if (wia != null)
			{
				return PathHelper.HtmlEncode(wia.Description);
			}
			// Returns an empty string rather than null, so a script can insert the result into
			// markup without a null check.
			return string.Empty;
		}

		public string GetImageAssetDescriptionByUniqueID(string imageAssetUniqueID)
		{
			WebImageAssetScriptObject wia = GetImageAssetByUniqueID(imageAssetUniqueID);
			if (wia != null)
			{
				return PathHelper.HtmlEncode(wia.Description);
			}
			return string.Empty;
		}

		public string GetImageAssetDescriptionByObjectID(string imageAssetObjectID)
		{
			WebImageAssetScriptObject wia = GetImageAssetByObjectID(imageAssetObjectID);
			if (wia != null)
			{
				return PathHelper.HtmlEncode(wia.Description);
			}
			return string.Empty;
		}
	}
}
