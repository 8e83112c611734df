/*
 * Works out where a file asset is written on disk, its URL from the site root and its URL relative
 * to a page, and copies the asset into another web project. Every method first checks
 * AlternativeVirtualRelativeOutputFolder. When it is empty, the path goes under the template
 * link's media files folder plus the category's source folder. Otherwise it goes under the output
 * base folder plus that alternative folder. Both URL methods turn backslashes into forward slashes
 * and URL-encode the result, with spaces as %20.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Ralvenor.EnterpriseLibrary.Common.IO;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.TemplateWebbingConnection;
using NorvoFen.RuntimeBusinessLogic.Template.Core.Entities;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using ZetaLongPaths;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBase.Sys;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.IO;
using Ralvenor.EnterpriseLibrary.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Files;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Controller
{
	/// <summary>
	/// Calculates paths and performs file operations for a <see cref="WebFileAsset"/>.
	/// </summary>
	public class WebFileAssetController : WebAssetWithPhysicalFileController
	{
		/// <summary>
		/// The asset every method works on.
		/// </summary>
		private readonly WebFileAsset _fileAsset;
		/// <summary>
		/// Taken from the asset once, at construction, so a later change to the asset's WebProject
		/// is not seen by this controller.
		/// </summary>
		private readonly WebProject _webProject;

		/// <summary>
		/// Initializes a new controller for the given file asset.
		/// </summary>
		public WebFileAssetController(WebFileAsset fileAsset)
			: base(fileAsset)
		{
            this._fileAsset = fileAsset;
            this._webProject = fileAsset.WebProject;
		}

		/// <summary>
		/// Gets the physical output file path of the file asset for the given template link.
		/// </summary>
		public ZlpFileInfo GetFileAssetOutputFilePath(WebSettingsTemplateLink templateLink, OutputInformation outputInformation)
		{
			string filePath;
			// An empty alternative folder selects the media-files layout. Any other value places
			// the file under the output base folder plus that alternative folder.
			if (string.IsNullOrEmpty(this._fileAsset.AlternativeVirtualRelativeOutputFolder))
			{
			    var catbase = this._fileAsset.Category;
				// With no category, a null folder is passed on to GetFileAssetRelativeFolder.
				ZlpDirectoryInfo dirInfo = catbase == null ? null : catbase.SourceFolderAbsolute;
				if (this._fileAsset.IsDynamicallyLinked)
				{
					filePath = PathHelper.Combine(templateLink.GetOutputMediaFilesFolder(outputInformation).FullName,
						this._webProject.AssetManager.GetFileAssetRelativeFolder(dirInfo),
						this._fileAsset.IntelliVisualOutputFileName);
				}
				else
				{
					filePath = PathHelper.Combine(templateLink.GetOutputMediaFilesFolder(outputInformation).FullName,
						this._webProject.AssetManager.GetFileAssetRelativeFolder(dirInfo),
						this._fileAsset.IntelliVisualOutputFileName);							
				}
			}
			else
			{
				if (this._fileAsset.IsDynamicallyLinked)
				{
					filePath = PathHelper.Combine(templateLink.GetOutputBaseFolder(outputInformation).FullName,
                        this._fileAsset.AlternativeVirtualRelativeOutputFolder,
                        this._fileAsset.IntelliVisualOutputFileName);
				}
				else
				{
					filePath = PathHelper.Combine(templateLink.GetOutputBaseFolder(outputInformation).FullName, 
                        this._fileAsset.AlternativeVirtualRelativeOutputFolder,
                        this._fileAsset.IntelliVisualOutputFileName);
				}
			}

			return new ZlpFileInfo(filePath);
		}

		/// <summary>
		/// Gets the URL-encoded absolute virtual path of the file asset.
		/// </summary>
        public string GetFileAssetAbsoluteVirtualFilePath(TemplateProject templateProject)
		{
			string filePath;
			if (string.IsNullOrEmpty(this._fileAsset.AlternativeVirtualRelativeOutputFolder))
			{
			    // A missing category, or one without a relative source folder, adds an empty
			    // segment, so the file sits directly under media/files/.
			    string templateOutputFolderRelativeToMediaFolder = (this._fileAsset.Category == null || string.IsNullOrEmpty(this._fileAsset.Category.SourceFolderRelative)) ? string.Empty : this._fileAsset.Category.SourceFolderRelative;

				// Fails with a NullReferenceException when the web project has no link for the
				// given template project.
				WebSettingsTemplateLink templateLink = this._webProject.SettingsTemplateLink.LookupTemplateLink(templateProject);
				if (templateLink == null)
					throw new NullReferenceException();
				// A link that uses shared asset files takes its base folder from the primary
				// template project's link, so all such templates build the same URL.
				if (templateLink.UseSharedAssetFiles)
				{
					templateLink = this._webProject.SettingsTemplateLink.LookupTemplateLink(this._webProject.SettingsTemplateLink.PrimaryTemplateProject);
					if (templateLink == null)
						throw new NullReferenceException();
				}

				// The parts are joined in this order: root, the link's raw output base folder,
				// "media/files/", the category folder, then the output file name.
				filePath = PathHelper.CombineVirtual("/", templateLink.RawOutputBaseFolder, "media/files/",
					templateOutputFolderRelativeToMediaFolder, this._fileAsset.IntelliVisualOutputFileName);
			}
			else
			{
				filePath = PathHelper.CombineVirtual(this._fileAsset.AlternativeVirtualRelativeOutputFolder, this._fileAsset.IntelliVisualOutputFileName);
			}
			var result = filePath;
			result = PathHelper.ConvertBackSlashsToForwardSlashs(result);
			// Spaces become %20 rather than '+'.
			result = ProducerPathHelper.UrlEncode(result, Ralvenor.VoyagerLibrary.Common.IO.PathHelper.UrlEncoding.UrlEncodeSpacesAsPercent20, Encoding.Default);
			return result;
		}

		/// <summary>
		/// Gets the URL-encoded virtual path of the file asset relative to the given page.
		/// </summary>
		public string GetFileAssetRelativeVirtualFilePath(TemplateProject templateProject, WebPage page, OutputInformation outputInformation)
		{
			string virtualFilePath;
			if (string.IsNullOrEmpty(this._fileAsset.AlternativeVirtualRelativeOutputFolder))
			{
				string templateOutputFolderRelativeToMediaFolder = string.Empty;
				if (this._fileAsset.Category != null && string.IsNullOrEmpty(this._fileAsset.Category.SourceFolderRelative) == false)
					templateOutputFolderRelativeToMediaFolder = this._fileAsset.Category.SourceFolderRelative;

				// Resolved the same way as in GetFileAssetAbsoluteVirtualFilePath, including the
				// redirect to the primary template project for shared asset files.
				WebSettingsTemplateLink templateLink = this._webProject.SettingsTemplateLink.LookupTemplateLink(templateProject);
				if (templateLink == null)
					throw new NullReferenceException();
				if (templateLink.UseSharedAssetFiles)
				{
					templateLink = this._webProject.SettingsTemplateLink.LookupTemplateLink(this._webProject.SettingsTemplateLink.PrimaryTemplateProject);
					if (templateLink == null)
						throw new NullReferenceException();
				}

				string filePath = PathHelper.CombineVirtual("/", templateLink.RawOutputBaseFolder, "media/files/",
					templateOutputFolderRelativeToMediaFolder, this._fileAsset.IntelliVisualOutputFileName);
				virtualFilePath = filePath;
			}
			else
			{
				string filePath = PathHelper.CombineVirtual(this._fileAsset.AlternativeVirtualRelativeOutputFolder, this._fileAsset.IntelliVisualOutputFileName);
				virtualFilePath = filePath;
			}
			string result = virtualFilePath;
			// The relative path is built from the page's virtual output file path to the asset's
			// virtual path, so the link works from where the page is written. Slash conversion and
			// encoding come after this step.
			result = this._webProject.PageManager.GetRelativePathFromTo(
				this._webProject.PageManager.GetVirtualRelativePageOutputFilePath(page,
					templateProject, true),
				result);
			result = PathHelper.ConvertBackSlashsToForwardSlashs(result);
			result = ProducerPathHelper.UrlEncode(result, Ralvenor.VoyagerLibrary.Common.IO.PathHelper.UrlEncoding.UrlEncodeSpacesAsPercent20, Encoding.Default);
			return result;
		}


		/// <summary>
		/// Copies the file asset, including its physical file, into another web project.
		/// </summary>
        public WebFileAsset ImportFileAssetToOtherWebProject(string objectIDPrefix,
            WebProject destinationWebProject, IDictionary<int, int> mapOldToNewCategoryID, OutputInformation outputInformation)
		{
            // The clone is made without its physical file. The file is copied below, and only for
            // assets that are not dynamically linked.
            WebFileAsset clone = this._fileAsset.Clone(WebAssetWithPhysicalFile.CloneOptions.NoPhysicalFile, outputInformation);
			clone.WebProject = destinationWebProject;

			// A category missing from the map leaves the clone with the category ID copied from
			// the source.
			if (mapOldToNewCategoryID.ContainsKey(this._fileAsset.CategoryID))
				clone.CategoryID = mapOldToNewCategoryID[this._fileAsset.CategoryID];

			// For example, prefix "P1" and object ID "logo" give "P1$logo". If the destination
			// already uses that ID, the clone gets a reset object ID instead.
			string newObjectID = string.Format("{0}${1}", objectIDPrefix, this._fileAsset.ObjectID);
			if (destinationWebProject.AssetManager.IsAssetObjectIDInUse(newObjectID))
			{
				clone.ResetObjectID();
			}
			else
			{
				clone.ObjectID = newObjectID;
			}

			if (clone.IsDynamicallyLinked == false)
			{
				// The unique name is chosen inside the clone's source folder, which follows the
				// destination project because WebProject was set above. An existing name is
				// renamed automatically.
				ZlpFileInfo destinationFilePath = ProducerFileHelper.GenerateUniqueDstFilePath(this._fileAsset.SourceFilePath, clone.SourceFilePath.Directory, FileUniqueMode
					.AutoRenameBeforeExecution);
				clone.SourceFileName = destinationFilePath.Name;
				// The controller is built on the clone so that the visual name is made unique
				// against the destination project.
				clone.VisualOutputFileName = new WebFileAssetController(clone)
					.LookupUniqueDestinationFileName(this._fileAsset.VisualOutputFileName);

				// The record is stored before the copy. If the source file does not exist, the
				// record is still stored but no file is copied.
				clone.Store(outputInformation);

				if (this._fileAsset.SourceFilePath.Exists)
					ProducerFileHelper.CopyFile(this._fileAsset.SourceFilePath, destinationFilePath, null);

			}
			// A dynamically linked clone is returned without being stored here.
			return clone;
		}
	}
}
