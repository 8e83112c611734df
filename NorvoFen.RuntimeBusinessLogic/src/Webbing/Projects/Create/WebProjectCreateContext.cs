/*
 * Groups the collaborators a project creation needs: the project context, a progress callback, a
 * module downloader delegate, layout and widget downloaders, a backup environment and a parent
 * window handle.
 */
using System;
using NorvoFen.RuntimeBusinessLogic.BackupAndRestore.Backup;
using NorvoFen.RuntimeBusinessLogic.FolderStorages;
using NorvoFen.RuntimeBusinessLogic.Layouts.Downloading;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles.Downloading;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Create;

public sealed class WebProjectCreateContext
{
    public WebProjectContext? Context { get; set; }
    public CreateProgressAction? ProgressAction { get; set; }
    public Func<string?>? UpgradeModuleDownloader { get; set; }
    public ILayoutDownloadProcessImplementer? LayoutDownloader { get; set; }
    public IWidgetDownloadProcessImplementer? WidgetDownloader { get; set; }
    public IBackupEnvironment? BackupEnvironment { get; set; }
    /// <summary>
    /// This is a value type, so it is IntPtr.Zero unless set, unlike the nullable members above.
    /// </summary>
    public IntPtr ParentWindowHandle { get; set; }
}
