/*
 * Materializes an imported FileAssetModel as a WebFileAsset in a project, including its file on
 * disk. Once the metadata is copied and a category is chosen, the source file name and visual
 * output name are both made unique. Only then are the bytes written, either from inline data or by
 * copying an external file. This order matters because the write goes to file.SourceFilePath,
 * which has to reflect the final source name.
 */
using System.Collections.Generic;
using System.IO;
using MoreLinq;
using NorvoFen.RuntimeBase.Files;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Files;
using NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.ReadWrite.ReadModels;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.ReadWrite.ReadModelExtensions;

public static class FileAssetModelExtensions
{
    /// <summary>
    /// With no alternativeCategory, the category is found from the model's relative source folder;
    /// otherwise that category's ID is used as is.
    /// </summary>
    public static WebFileAsset ToFileAsset(this FileAssetModel model, WebProject project, WebAssetCategory alternativeCategory = null)
    {
        var file = new WebFileAsset(project)
        {
            Name = model.Name,
            ObjectID = model.ObjectID,
            OrderPosition = model.OrderPosition,
            UICategoryName = model.UICategoryName,
            Description = model.Description,
            AlternativeVirtualRelativeOutputFolder = model.AlternativeVirtualRelativeOutputFolder,
            FullImportOriginFilePath = string.IsNullOrEmpty(model.FullImportOriginFilePath) ? null : new FileInfo(model.FullImportOriginFilePath),
            SourceFileName = model.SourceFileName
        };

        if (alternativeCategory is null)
        {
            // The lookup yields 0 when no category matches the folder.
            var categoryId = ensureCategory(model.RelativeSourceFolderPath, project);
            file.CategoryID = categoryId;
        }
        else
        {
            file.CategoryID = alternativeCategory.ID;
        }

        // SourceFileName is replaced by the name of the path
        // ProducerFileHelper.GenerateUniqueDstFilePath returns for the current source path inside
        // its own directory; the data write below targets file.SourceFilePath.
        var checkedSourcefileName = ProducerFileHelper.GenerateUniqueDstFilePath(file.SourceFilePath, file.SourceFilePath.Directory!, FileUniqueMode.JustUnique);
        file.SourceFileName = checkedSourcefileName.Name;
        // The requested output name is model.VisualOutputFileName, or model.Name when that is null
        // or empty, passed through the controller's unique-name lookup.
        file.VisualOutputFileName = new WebFileAssetController(file).LookupUniqueDestinationFileName(string.IsNullOrEmpty(model.VisualOutputFileName) ? model.Name : model.VisualOutputFileName);
        // Name is overwritten with the resolved output name, replacing the model.Name set in the
        // initializer.
        file.Name = file.VisualOutputFileName;

        // Inline Data takes precedence: only when it is null or empty is the external file path
        // tried, and when neither is present no file is written.
        if (model.Data is { Length: > 0 })
        {
            file.SourceFilePath.WriteAllBytes(model.Data);
        }
        else if (ZspSafeFileOperations.SafeFileExists(model.DataExternalFilePath))
        {
            // The copy passes overwrite true, so an existing file at the source path is replaced.
            var dataExternalFile = new FileInfo(model.DataExternalFilePath!);
            dataExternalFile.CopyTo(file.SourceFilePath.FullName, true);
        }
        model.DynamicSettings?.ForEach(cm => file.DynamicSettings[cm.Item1] = cm.Item2);
        return file;
    }

    private static int ensureCategory(string relativeFolderPath, WebProject project)
    {
        // A null folder path is looked up as the empty string, and a missing category yields ID 0.
        var category = project.AssetManager.GetFileAssetCategoryBySourceFolderRelative(relativeFolderPath ?? string.Empty);
        return category?.ID ?? 0;
    }
}
