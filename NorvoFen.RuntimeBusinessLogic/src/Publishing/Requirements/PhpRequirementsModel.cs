# nullable enable

namespace NorvoFen.RuntimeBusinessLogic.Publishing.Requirements;

/// <summary>
/// If extensions is null, will allow any extension
/// </summary>
public sealed class PhpRequirementsModel
{
    /// <summary>
    /// Anwendungsname.
    /// </summary>
    public string? AppName { get; init; }

    /// <summary>
    /// If minimumVersion and maximumVersion are Undefined, will allow any PHP version.
    /// </summary>
    public System.Version MinimumVersion { get; set; }

    /// <summary>
    /// If minimumVersion and maximumVersion are Undefined, will allow any PHP version.
    /// </summary>
    public System.Version MaximumVersion { get; set; }

    /// <summary>
    /// If extensions is null, will allow any extension
    /// </summary>
    public string[]? Extensions { get; set; }

    /// <summary>
    /// If folderWritePermissions is null, won't check write permissions
    /// </summary>
    public string[]? FolderWritePermissions { get; set; }
}
