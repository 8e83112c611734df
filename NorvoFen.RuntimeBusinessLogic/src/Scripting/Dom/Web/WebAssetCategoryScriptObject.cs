/*
 * Exposes one WebAssetCategory to scripts as read-only properties that pass straight through to
 * the wrapped category. It also adds an Images property, which finds the category's image assets
 * on each read. That lookup goes from the category to its WebProject's AssetManager, asks for
 * image assets by the category's numeric ID, and wraps the result in a new
 * WebImageAssetCollectionScriptObject.
 */
using System.Runtime.InteropServices;
using Ralvenor.VoyagerLibrary.Data.Caching;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.RuntimeBusinessLogic.Scripting.Dom.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images;

namespace NorvoFen.RuntimeBusinessLogic.Scripting.Dom.Web
{
	[ComVisible(true)]
	public class WebAssetCategoryScriptObject : BaseScriptObject
	{
		#region | Construction and assignment |

		/// <summary>
		/// Set once in the constructor and read by every property; the constructor does not test it
		/// for null, so a null category fails on the first property read.
		/// </summary>
		private readonly WebAssetCategory _associatedObject;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="host">Host.</param>
		/// <param name="scriptContext">Script context.</param>
		/// <param name="associatedObject">Associated object caused by this script object.</param>

		public WebAssetCategoryScriptObject(IRuntimeBusinessLogicHost host, ScriptContext scriptContext, WebAssetCategory associatedObject) :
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
		#region | Get methods |

		public bool IsEmpty
		{
			get { return _associatedObject.IsEmpty; }
		}

		public string ObjectID
		{
			get { return _associatedObject.ObjectID; }
		}

		public StringStringDictionary DynamicSettings
		{
			get { return _associatedObject.DynamicSettings; }
		}

		public int ID
		{
			get { return _associatedObject.ID; }
		}

		public int ParentID
		{
			get { return _associatedObject.ParentID; }
		}

		public string Name
		{
			get { return _associatedObject.Name; }
		}

		public string UINameIntelligent
		{
			get { return _associatedObject.UINameIntelligent; }
		}

		public string UIName
		{
			get { return _associatedObject.UIName; }
		}

		public AssetType Type
		{
			get { return _associatedObject.Type; }
		}

		public int HighestAssetOrderPosition
		{
			get { return _associatedObject.HighestAssetOrderPosition; }
		}

		/// <summary>
		/// Each read runs the lookup again and builds a new collection wrapper with its own item
		/// script objects, so two reads of Images return two distinct collection objects.
		/// </summary>
		public WebImageAssetCollectionScriptObject Images
		{
			get { return new WebImageAssetCollectionScriptObject(Host, RealScriptContext, getImages()); }
		}

		#endregion
		#region | Get helper methods |

		/// <summary>
		/// Get image assets.
		/// </summary>
		/// <returns>Image assets of this category.</returns>

		private WebImageAssetCollection getImages()
		{
			// The query is keyed by ID, not ObjectID, and runs through the owning project's asset
			// manager rather than through the category itself.
			return _associatedObject.
				WebProject.
				AssetManager.
				GetImageAssetsByCategoryID(_associatedObject.ID);
		}

		#endregion
	}
}
