/*
 * Recursively copies a folder tree into another folder and overwrites existing files. It skips
 * hidden or system entries and any top-level file named preview with any extension, and it checks
 * for cancellation before every file and subfolder.
 */
using Ralvenor.VoyagerLibrary.Common.IO;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.Layouts.Core;
using NorvoFen.RuntimeBusinessLogic.Layouts.Variants;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.Upgrading.ClientLibrary;
using ZetaShortPaths;
using NorvoFen.RuntimeBusinessLogic.Layouts.Scripting.HighLevel;
using NorvoFen.RuntimeBusinessLogic.Rendering.FileOperations;
using NorvoFen.RuntimeBusinessLogic.Webbing.Dependencies;
using NorvoFen.RuntimeBusinessLogic.Layouts.Fonts.UsageHandler;
using NorvoFen.RuntimeBusinessLogic.Layouts.Tools;
namespace NorvoFen.RuntimeBusinessLogic.Layouts.Core;

public static class LayoutCloneController
	{
		public static void CopyFolderContent(DirectoryInfo sourceFolderPath, DirectoryInfo destinationFolderPath,
			Cancelable? cancelable = null, int recursionDepth = 0)
		{
			// A null source, or a destination equal to the source compared case-insensitively,
			// makes the call a no-op.
			if (sourceFolderPath == null || sourceFolderPath.EqualsNoCase(destinationFolderPath))
				return;

			// The destination is created before the source is checked, so a missing, hidden or
			// system source still leaves an empty destination folder.
			destinationFolderPath.Refresh();
			destinationFolderPath.CheckCreate();

			sourceFolderPath.Refresh();
			if (!sourceFolderPath.Exists || sourceFolderPath.Attributes.HasFlag(FileAttributes.Hidden) ||
			    sourceFolderPath.Attributes.HasFlag(FileAttributes.System))
				return;

			foreach (var sourceFile in sourceFolderPath.SafeGetFiles())
			{
				if (sourceFile.Attributes.HasFlag(FileAttributes.Hidden) ||
				    sourceFile.Attributes.HasFlag(FileAttributes.System))
					continue;

				// Applies only at depth 0, so a preview file inside a subfolder is still copied.
				if (recursionDepth <= 0 && sourceFile.NameWithoutExtension().EqualsNoCase("preview"))
					continue;

				CancelHelper.CheckThrowCancel(cancelable);

				sourceFile.CopyToExact(destinationFolderPath.CombineFile(sourceFile.Name), true);
			}

			foreach (var sourceFolder in sourceFolderPath.SafeGetDirectories())
			{
				if (sourceFolder.Attributes.HasFlag(FileAttributes.Hidden) ||
				    sourceFolder.Attributes.HasFlag(FileAttributes.System))
					continue;

				var destinationFolder = destinationFolderPath.CombineDirectory(sourceFolder.Name);

				CancelHelper.CheckThrowCancel(cancelable);

				// Depth grows by one per level, which limits the preview skip to the root folder.
				CopyFolderContent(sourceFolder, destinationFolder, cancelable, recursionDepth + 1);
			}
		}
	}
