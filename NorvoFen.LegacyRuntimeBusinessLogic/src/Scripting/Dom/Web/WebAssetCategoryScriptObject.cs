/*
 * Gives scripts a view of a web asset category: identity, parent, names, type, dynamic settings
 * and highest asset order position, each read from the wrapped category on access. Images is not
 * held by the category. Each read asks the category's project asset manager for image assets by
 * this category's ID and wraps them in a new collection script object.
 */
#region

using System.Runtime.InteropServices;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.CommonInterfaces;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Scripting.Dom.Base;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets;

#endregion

namespace NorvoFen.LegacyRuntimeBusinessLogic.Scripting.Dom.Web
{
	[ComVisible(true)]
	public class WebAssetCategoryScriptObject : BaseScriptObject
	{
		private readonly WebAssetCategory _associatedObject;

		public WebAssetCategoryScriptObject(IRuntimeBusinessLogicHost host, ScriptContext scriptContext, WebAssetCategory associatedObject) : base(host, scriptContext)
		{
			this._associatedObject = associatedObject;
		}

		public override string NameForScript
		{
			get { return string.Empty; }
		}

		public bool IsEmpty
		{
			get { return this._associatedObject.IsEmpty; }
		}

		public string ObjectID
		{
			get { return this._associatedObject.ObjectID; }
		}

		public StringStringDictionary DynamicSettings
		{
			get { return this._associatedObject.DynamicSettings; }
		}

		public int ID
		{
			get { return this._associatedObject.ID; }
		}

		public int ParentID
		{
			get { return this._associatedObject.ParentID; }
		}

		public string Name
		{
			get { return this._associatedObject.Name; }
		}

		public string UINameIntelligent
		{
			get { return this._associatedObject.UINameIntelligent; }
		}

		public string UIName
		{
			get { return this._associatedObject.UIName; }
		}

		public AssetType Type
		{
			get { return this._associatedObject.Type; }
		}

		public int HighestAssetOrderPosition
		{
			get { return this._associatedObject.HighestAssetOrderPosition; }
		}

		public WebImageAssetCollectionScriptObject Images
		{
			// Repeats the lookup and the wrapping of every image on each read, so a script that
			// uses Images several times should keep the result in a variable.
			get { return new WebImageAssetCollectionScriptObject(base.Host, RealScriptContext, getImages()); }
		}

		private NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets.Images.WebImageAssetCollection getImages()
		{
			// Goes from the category to its web project and asset manager and passes this
			// category's ID as the filter.
			return this._associatedObject.WebProject.AssetManager.GetImageAssetsByCategoryID(this._associatedObject.ID);
		}
	}
}
