/*
 * Reports the file or folder path produced by a project creation.
 */
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Create;

public class WebProjectCreateResult
{
    /// <summary>
    /// The setter is internal, so only code in this assembly assigns the path.
    /// </summary>
    public ZspFileOrDirectoryInfo? ProjectFileOrFolderPath { get; internal set; }
}
