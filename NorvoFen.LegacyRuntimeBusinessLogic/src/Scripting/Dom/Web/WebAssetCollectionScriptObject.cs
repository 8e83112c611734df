/*
 * Wraps a mixed collection of web assets for scripts, choosing the wrapper type from each asset's
 * runtime class: file, image, folder or form. Wrapping happens once, inside the base constructor
 * call, so the collection is a snapshot. GetItem returns an element typed as the common
 * WebAssetScriptObject.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Scripting.Dom.Base;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets.Base;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets.Files;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets.Images;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets.Folders;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets.Forms;

#endregion

namespace NorvoFen.LegacyRuntimeBusinessLogic.Scripting.Dom.Web
{
	[ComVisible(true)]
	public class WebAssetCollectionScriptObject : BaseCollectionScriptObject
	{
		private readonly WebAssetCollection _associatedObject;

		public WebAssetCollectionScriptObject(IRuntimeBusinessLogicHost host, ScriptContext scriptContext, WebAssetCollection associatedObject)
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
		private static IList convertArray(IRuntimeBusinessLogicHost host, ScriptContext scriptContext, IEnumerable<WebAsset> associatedObject)
		{
			var list = new ArrayList();
			foreach (var asset in associatedObject)
			{
				// All four casts are tried up front. The if chain then takes the first match in
				// the order file, image, folder, form, which decides the result if one asset class
				// derives from another.
				var wfa = asset as WebFileAsset;
				var wia = asset as WebImageAsset;
				var wfa2 = asset as WebFolderAsset;
				var wfa3 = asset as WebFormAsset;
				if ((wfa != null))
				{
					list.Add(new WebFileAssetScriptObject(host, scriptContext, wfa));
				}
				else if ((wia != null))
				{
					list.Add(new WebImageAssetScriptObject(host, scriptContext, wia));
				}
				else if ((wfa2 != null))
				{
					list.Add(new WebFolderAssetScriptObject(host, scriptContext, wfa2));
				}
				else if ((wfa3 != null))
				{
					list.Add(new WebFormAssetScriptObject(host, scriptContext, wfa3));
				}
				else
				{
					// Any other asset type aborts the whole conversion, so no collection object is
					// created for that input.
					throw new InvalidCastException();
				}
			}
			return list;
		}

		public WebAssetScriptObject GetItem(int index)
		{
			// A hard cast, so an element that is not a WebAssetScriptObject throws
			// InvalidCastException instead of returning null.
			return (WebAssetScriptObject) base[index];
		}
	}
}
