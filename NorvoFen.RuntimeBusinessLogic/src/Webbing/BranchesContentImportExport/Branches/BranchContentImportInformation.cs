/*
 * Describes one branch content import: the target project, the source path, whether content is
 * cleared first, and header image scaling settings. GetXmlFilePath turns the source path into the
 * XML file to read.
 */
using Newtonsoft.Json;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Specialized.Header;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using ZetaShortPaths;
using FileInfo=System.IO.FileInfo;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.Branches;

public sealed class BranchContentImportInformation
{
    [JsonIgnore]
    public WebProject WebProject { get; set; }
    public ZspFileOrDirectoryInfo SourcePath { get; set; }
    public bool ClearAllBefore { get; set; }
    /// <summary>
    /// The logo ID is always "logo" and cannot be set.
    /// </summary>
    public string LogoUniqueID => "logo";
    public HeaderArticleImageScalingInformation HeaderArticleImageScalingInformation { get; set; } = new();
}

public static class BranchContentImportInformationExtensions
{
    /// <summary>
    /// An existing file is returned as it is. An existing folder gives its branch.xml if that file
    /// exists. Anything else, a missing path included, gives null.
    /// </summary>
    public static FileInfo GetXmlFilePath(this BranchContentImportInformation information)
    {
        var sourcePath = information.SourcePath;
        switch (sourcePath)
        {
            case { IsFile: true, Exists: true }:
            {
                return sourcePath.File;
            }
            case { IsDirectory: true, Exists: true }:
            {
                if (sourcePath.Directory.CombineFile("branch.xml").Exists)
                {
                    return sourcePath.Directory.CombineFile("branch.xml");
                }

                break;
            }
        }


        return null;
    }
}
