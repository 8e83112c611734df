using System;
using System.IO;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.Versioning;
using Ralvenor.EnterpriseLibrary.Common.IO;

namespace NorvoFen.RuntimeBusinessLogic.Code.Rendering.Core
{
	/// <summary>
	/// Renders script code found in theme template files under a "_media" folder, using the first
	/// active global page as the page context.
	/// </summary>
	internal sealed class TemplateFileProcessor : TemplateFileProcessorBase
	{
		#region Fields (1) 

		private readonly RenderEngine _engine;

		#endregion Fields 

		#region Constructors (1) 

		public TemplateFileProcessor(RenderEngine engine) : base(engine.WebProject)
		{
			_engine = engine;
		}

		#endregion Constructors 

		#region Methods (2) 

		/// <summary>
		/// Determines whether [is processable job] [the specified destination file path].
		/// </summary>
		/// <param name="destinationFilePath">The destination file path.</param>
		/// <returns>
		/// <c>true</c> if [is processable job] [the specified destination file path]; otherwise, <c>false</c>.
		/// </returns>
		public bool IsProcessableJob(FileInfo destinationFilePath)
		{
			// DirectoryName is null for a root path, and such a file is never processed.
			if (destinationFilePath.DirectoryName == null)
				return false;

			// Only files whose directory path contains "_media" anywhere are processed. The test
			// is a case-sensitive substring match.
			if (!destinationFilePath.DirectoryName.Contains("_media"))
				return false;

			return base.IsProcessableJob(destinationFilePath);
		}

		public string Process(string text, FileInfo destinationFilePath)
		{
			// Text with no dispatchable code is returned unchanged, with no page lookup or
			// rendering.
			if (RenderDispatcher.DoesContainDispatchableCode(text))
			{
				string toStringTemplate = text;
				
				WebPage firstGlobalPage = _engine.WebProject.PageManager.GetFirstGlobalPage(_engine.WebProject.PageManager.GetFirstProjectFolder(PageRetrieveActiveMode.OnlyActive, PageRetrieveVisibilityMode.VisibleAndInvisible), PageRetrieveActiveMode.OnlyActive, PageRetrieveVisibilityMode.VisibleAndInvisible);
				
				// The root folder is the file's directory relative to the output base folder, with
				// a leading slash and forward slashes, so links render relative to where the file
				// is written.
				string rootFolderName = PathHelper.GetRelativePath(_engine.WebProject.Settings.OutputBaseFolder.FullName, destinationFilePath.DirectoryName);
				rootFolderName = PathHelper.SetBackSlashBegin(rootFolderName, true);
				rootFolderName = PathHelper.ConvertBackSlashsToForwardSlashs(rootFolderName);

				// The page's folder and root are overwritten on the shared page object, which
				// points its links at the template's directory.
				firstGlobalPage.FolderName = null;
				firstGlobalPage.RootFolderName = rootFolderName;
				firstGlobalPage.DontCachePageItems = true; // has to be set in case of templates in theme because otherwise, images will be made wrongly, cause of theme-resources and media-items combined as one in the media-browser

				// Only the first template link is used, and the version is unknown because theme
				// files are not tied to a page version.
				RenderPage renderPage = new RenderPage(_engine, firstGlobalPage, _engine.WebProject.Settings.TemplateLinks[0], _engine.Log, VersioningVersion.UnknownVersion);

				// The dispatcher rewrites the text through the ref argument. The plug-in then gets
				// the rendered result last.
				new RenderDispatcher(renderPage, ref toStringTemplate);
				toStringTemplate = _engine.PlugIn.OnRenderPage(toStringTemplate, renderPage);
				return toStringTemplate;
			}

			return text;
		}

		#endregion Methods 
	}
}
