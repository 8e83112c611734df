/*
 * Async callback that takes a project file or folder path and a cancellation token and returns a
 * bool.
 */
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.BackupAndRestore.Restore;

public delegate Task<bool> UpgradeProject(ZspFileOrDirectoryInfo projectPath, CancellationToken cancellationToken);
