using System;
using System.Collections.Generic;
using System.IO;
using Ralvenor.EnterpriseLibrary.Common.IO;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Code.Rendering {

	/// <summary>
	/// Base of the template file processor. This class is useful
	/// for unit tests, to avoid creating a full environment for testing
	/// </summary>
	public class TemplateFileProcessorBase {

		/// <summary>
		/// Constructs an instance of the TemplateFileProcessor
		/// </summary>
		public TemplateFileProcessorBase (WebProject webProject)
		{
			_webProject = webProject;
		}

		/// <summary>
		/// Returns true,
		/// when the specified file will be a job for the TemplateFileProcessor.
		/// </summary>
		public bool IsProcessableJob (FileInfo destinationFilePath)
		{
			// The extension list is built once, on the first call, and reused for the lifetime of
			// this instance. Later changes to the attribute are not picked up.
			if ( _cacheFor_ProcessableExtensions == null ) {
				string attribute = _webProject.AttributeManager.GetGlobalAttribute ("processable-template-file-extensions");

				_cacheFor_ProcessableExtensions = new List<string> ();
				if (string.IsNullOrEmpty (attribute))
				{
					// When the attribute is missing or empty, only .css and .html files are
					// processed.
					_cacheFor_ProcessableExtensions.Add (".css");
					_cacheFor_ProcessableExtensions.Add (".html");
				}
				else
				{
					// An attribute such as ".css; .js" gives ".css" and ".js". The comparison
					// below is an exact, case-sensitive match against FileInfo.Extension, so
					// entries must include the leading dot.
					foreach (var item in attribute.Split (new char[] { ',', ';' })) {
						_cacheFor_ProcessableExtensions.Add (item.Trim ());
					}
				}
			}

			if (_cacheFor_ProcessableExtensions.Contains (destinationFilePath.Extension))
				return true;
			
			return false;
		}

		readonly WebProject _webProject;
		List<string> _cacheFor_ProcessableExtensions;
	}

	/// <summary>
	/// Processor for template resource files (css, html-files)
	/// </summary>
	internal sealed class TemplateFileProcessor : TemplateFileProcessorBase {

		/// <summary>
		/// Constructs an instance of the TemplateFileProcessor
		/// </summary>
		public TemplateFileProcessor (RenderEngine engine)
			: base (engine.WebProject)
		{
			_engine = engine;
		}

		/// <summary>
		/// Returns true, 
		/// when the specified file should be processed by the TemplateFileProcessor
		/// </summary>
		public new bool IsProcessableJob (FileInfo destinationFilePath)
		{
			// Only files under a folder whose path contains "_media" are processed. The test is a
			// substring match, so a name like "x_media2" also qualifies.
			if (destinationFilePath.DirectoryName != null && destinationFilePath.DirectoryName.Contains ("_media"))
				return base.IsProcessableJob (destinationFilePath);

			return false;
		}

		/// <summary>
		/// returns the processed text
		/// </summary>
		public string Process (string text, FileInfo destinationFilePath)
		{
			if (RenderDispatcher.DoesContainDispatchableCode (text)) {

				string model = text;

				// Template files have no page of their own, so the first active global page of the
				// first project folder is borrowed as the render target.
				WebPage templatePage = _engine.WebProject.PageManager.GetFirstGlobalPage (
					_engine.WebProject.PageManager.GetFirstProjectFolder (
						PageRetrieveActiveMode.OnlyActive,
						PageRetrieveVisibilityMode.VisibleAndInvisible),
						PageRetrieveActiveMode.OnlyActive,
						PageRetrieveVisibilityMode.VisibleAndInvisible);

				// For example, output base "C:\out" and destination "C:\out\_media\css" give
				// "/_media/css" after the leading backslash is added and the slashes are
				// converted.
				string rootFolderName = PathHelper.GetRelativePath (_engine.WebProject.Settings.OutputBaseFolder.FullName, destinationFilePath.DirectoryName);
				rootFolderName = PathHelper.SetBackSlashBegin (rootFolderName, true);
				rootFolderName = PathHelper.ConvertBackSlashsToForwardSlashs (rootFolderName);

				// This changes the borrowed page object itself, so the new folder values stay on
				// it after this call returns.
				templatePage.FolderName = null;
				templatePage.RootFolderName = rootFolderName;

				// The first template link is always used, so the project needs at least one.
				RenderPage renderPage = new RenderPage (_engine, templatePage, _engine.WebProject.Settings.TemplateLinks [0], _engine.Log, Webbing.OperationalAspects.Versioning.VersioningVersion.UnknownVersion);
				new RenderDispatcher (renderPage, ref model);

				// Call Plug-In
				model = _engine.PlugIn.OnRenderPage (model, renderPage);

				return model;
			}
			return text;
		}

		readonly RenderEngine _engine;
	}
}
