/*
 * Holds the settings for one branch export and turns them into destination paths. The extension
 * methods derive every path from DestinationRootFolderPath and the name cleaned by GetValidName,
 * and the shape depends on ExportAsSingleFile: for a valid name V, folder mode uses
 * root/V/branch.xml and single-file mode uses root/V.xml.
 */
using System.Drawing;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using Newtonsoft.Json;
using NorvoFen.RuntimeBase.Sys;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.Branches;

public sealed class BranchContentExportInformation
{
    /// <summary>
    /// A JSON round trip leaves this null, so it must be set again before Export.
    /// </summary>
    [JsonIgnore] public WebProject? WebProject { get; set; }
    public DirectoryInfo? DestinationRootFolderPath { get; set; }

    public string? Name { get; set; }
    public Image? ListImage { get; set; }

    public bool ExportAsSingleFile { get; set; } = true;
}

public static class BranchContentExportInformationExtensions
{
    public static DirectoryInfo? GetDestinationBaseFolderPathIntelligent(this BranchContentExportInformation i)
    {
        if (!i.ExportAsSingleFile)
        {
            return i.DestinationRootFolderPath!.CombineDirectory(i.GetValidName());
        }
        else
        {
            return i.DestinationRootFolderPath;
        }
    }
    public static FileInfo? GetDestinationFilePathIntelligent(this BranchContentExportInformation i)
    {
        if (!i.ExportAsSingleFile)
        {
            return i.GetDestinationBaseFolderPathIntelligent()!.CombineFile("branch.xml");
        }
        else
        {
            return i.DestinationRootFolderPath!.CombineFile(i.GetValidName() + ".xml");
        }
    }
    public static string? GetValidName(this BranchContentExportInformation i)
    {
        return ProducerStringHelper.MakeValidFileName(i.Name, new ValidFileOrFolderNameParameters
        {
            AdditionalValidChars = ['-'],
        });
    }
}
