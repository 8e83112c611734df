/*
 * Bundles the inputs for an upgrade: a base folder path, a force flag, an optional progress
 * callback and an earlier upgrade check result.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Create;

public sealed class UpgradeWithLinkedDllInformation
{
    public string? WebProjectBaseFolderPath { get; set; }

    public bool Force { get; set; }
    public CreateProgressAction? ProgressAction { get; set; }
    public NorvoFen.RuntimeBusinessLogic.Upgrading.WebProject.WebProjectUpgradeCheckResult? UpgradeCheckResult { get; set; }
}
