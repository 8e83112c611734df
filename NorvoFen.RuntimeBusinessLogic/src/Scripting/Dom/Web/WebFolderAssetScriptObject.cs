/*
 * Adds folder-specific read-only properties to the common asset script object for a
 * WebFolderAsset. The asset is passed to the base constructor and is also kept here under its
 * concrete type, so these properties can reach folder members.
 */
using System;
using System.Runtime.InteropServices;
using ZetaLongPaths;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Folders;

namespace NorvoFen.RuntimeBusinessLogic.Scripting.Dom.Web
{
	[ComVisible(true)]
	public class WebFolderAssetScriptObject : WebAssetScriptObject
	{
		#region | Construction and assignment |

		private readonly WebFolderAsset _associatedObject;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="host">Host.</param>
		/// <param name="scriptContext">Script context.</param>
		/// <param name="associatedObject">Associated object caused by this script object.</param>

		public WebFolderAssetScriptObject(IRuntimeBusinessLogicHost host, ScriptContext scriptContext, WebFolderAsset associatedObject) :
			base(host, scriptContext, associatedObject)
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
		#region | Get/set methods |

		/// <summary>
		/// Returns the asset's ZlpDirectoryInfo as it is, while SourceFolderPathAbsolute below
		/// gives a plain string; neither property can be set from script.
		/// </summary>
		public ZlpDirectoryInfo EffectiveSourceFolderAbsolute
		{
			get { return _associatedObject.EffectiveSourceFolderAbsolute; }
		}

		public string SourceFolderPathAbsolute
		{
			get { return _associatedObject.SourceFolderPathAbsolute; }
		}

		public bool IncludeSubFolders
		{
			get { return _associatedObject.IncludeSubFolders; }
		}

		#endregion
	}
}
