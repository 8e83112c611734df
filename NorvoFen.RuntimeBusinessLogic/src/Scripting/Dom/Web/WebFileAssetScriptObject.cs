using System;
using System.Runtime.InteropServices;
using ZetaLongPaths;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Files;

namespace NorvoFen.RuntimeBusinessLogic.Scripting.Dom.Web
{
	/// <summary>
	/// Adds file facts and virtual paths to the common asset wrapper.
	/// </summary>
	[ComVisible(true)]
	public class WebFileAssetScriptObject : WebAssetScriptObject
	{
		#region | Construction and assignment |

		private readonly WebFileAsset _associatedObject;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="host">Host.</param>
		/// <param name="scriptContext">Script context.</param>
		/// <param name="associatedObject">Associated object caused by this script object.</param>

		public WebFileAssetScriptObject(IRuntimeBusinessLogicHost host, ScriptContext scriptContext, WebFileAsset associatedObject) :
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
		/// Retrieve the associated file size.
		/// </summary>
		/// <returns>File size.</returns>

		public int FileSize
		{
			get { return _associatedObject.FileSize; }
		}

		/// <summary>
		/// Retrieve the associated file changed date.
		/// </summary>
		/// <returns>File change date.</returns>

		public DateTime FileChangeDate
		{
			get { return _associatedObject.FileChangeDate; }
		}

		/// <summary>
		/// Test whether file exists.
		/// </summary>
		/// <returns>Whether file exists.</returns>

		public bool FileExists
		{
			get { return _associatedObject.FileExists; }
		}

		/// <summary>
		/// Get file extension.
		/// </summary>
		/// <returns>File extension.</returns>

		public string FileExtension
		{
			get { return _associatedObject.FileExtension; }
		}

		/// <summary>
		/// Get complete path to web file asset.
		/// </summary>
		/// <returns>Complete path to web file asset, or an empty string if there is no source file.</returns>

		public string CompletePath
		{
			get
			{
				// There may be no source file; the empty string stands in for that case so
				// templates need no null check.
				ZlpFileInfo sourceFilePath = _associatedObject.SourceFilePath;
				return sourceFilePath != null ? sourceFilePath.FullName : string.Empty;
			}
		}

		/// <summary>
		/// Return the relative virtual file path of the file asset for the current template project and page.
		/// </summary>
		/// <returns>Relative virtual file path.</returns>

		public string VirtualPathRelative
		{
			get
			{
				// The relative path depends on the current template project, page and store
				// information taken from the script context.
				WebFileAssetController webFileAssetController = new WebFileAssetController(_associatedObject);
				return webFileAssetController.GetFileAssetRelativeVirtualFilePath(
					RealScriptContext.ContextTemplateLink.GetTemplateProject(),
					RealScriptContext.ContextPage,
					RealScriptContext.ContextStoreInformation);
			}
		}

		/// <summary>
		/// Return the absolute virtual file path of the file asset for the current template project.
		/// </summary>
		/// <returns>Absolute virtual file path.</returns>

		public string VirtualPathAbsolute
		{
			get
			{
				// Unlike the relative path, this one depends only on the template project.
				WebFileAssetController webFileAssetController = new WebFileAssetController(_associatedObject);
				return webFileAssetController.GetFileAssetAbsoluteVirtualFilePath(
					RealScriptContext.ContextTemplateLink.GetTemplateProject());
			}
		}

		#endregion
		#region | Methods |

		public void ReImport(string copyFromFilePath)
		{
			// The path given by the script is wrapped as a long-path file info before the
			// reimport.
			WebFileAssetImportController.
				PerformFileOperation_ReImport(_associatedObject, new ZlpFileInfo(copyFromFilePath));
		}

		#endregion
	}
}
