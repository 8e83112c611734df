using System;
using System.Linq;
using NorvoFen.RuntimeBusinessLogic.BackupAndRestore.Backup;
using NorvoFen.RuntimeBusinessLogic.FolderStorages;
using NorvoFen.RuntimeBusinessLogic.Layouts.Downloading;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles.Downloading;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBase.Caching;
using Ralvenor.VoyagerLibrary.Common.IO;






namespace NorvoFen.RuntimeBusinessLogic.Upgrading.WebProject
{
  /// <summary>
  /// Options for one upgrade run of a web project; the result of that run is returned in
  /// WebProjectUpgradePerformResult.
  /// </summary>
  public sealed class WebProjectUpgradePerformInformation
  {
    public string WebProjectBaseFolderPath { get; set; }


    /// <summary>
    ///   Ignores the check if webproject is already of the latest version or not.
    /// </summary>
    public bool Force { get; set; }
    /// <summary>
    ///   Progress and cancellation feedback.
    /// </summary>
    public Cancelable Progress { get; set; }
    /// <summary>
    ///   Gets whether to keep the temporary project folder when an exception occurred.
    ///   This is used to debug upgrade issues.
    /// </summary>
    public bool KeepTemporaryProjectOnError { get; set; }

    /// <summary>
    ///   Whether to ignore validation errors while upgrading or not. 
    /// </summary>
    public bool IgnoreValidationErrors { get; set; }

    /// <summary>
    /// Only marks the run as a major upgrade. MajorUpgradeFromVersion goes with it and keeps its
    /// default of 0 when nothing sets it.
    /// </summary>
    public bool IsMajorUpgrade { get; set; }
    public bool NeedLegacyConverter { get; set; }
    public int MajorUpgradeFromVersion { get; set; }

    /// <summary>
    /// The download function to  call for wp,every5.
    /// </summary>
    public Func<string> UpgradeModuleDownloader { get; set; }

    /// <summary>
    ///   Needed for UI stuff.
    /// </summary>
    public int ParentProcessID { get; set; }

    /// <summary>
    ///   Needed for UI stuff.
    /// </summary>
    public IntPtr ParentWindowHandle { get; set; }

    public ILayoutDownloadProcessImplementer LayoutDownloader { get; set; }
    public IWidgetDownloadProcessImplementer WidgetDownloader { get; set; }
    public IBackupEnvironment BackupEnvironment { get; set; }
    public ICachingEnvironment CachingEnvironment { get; set; }
    public bool ShowUI { get; set; }
    public bool Validate { get; set; }
    public bool ForceRealWebProjectBaseFolder { get; set; }
    public string SkinName { get; set; }
    public Func<string, NorvoFen.RuntimeBusinessLogic.Webbing.Projects.WebProject> QuickLoadWebProjectFunc { get; set; }
    public LoggingInfos LoggingInfos { get; set; }

    /// <summary>
    /// Compares whole arguments ignoring case, so "--DO-NOT-CAPTURE-STDIO" matches but
    /// "--do-not-capture-stdio=1" does not. A null or empty name always gives false.
    /// </summary>
    static bool hasCmdLineFlag(string name)
    {
      return
        !String.IsNullOrEmpty(name) &&
        Environment.GetCommandLineArgs().Any(a => String.Equals(a, name, StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>
    /// On by default; a caller has to set it to false explicitly to leave out the final rebuild.
    /// </summary>
    public bool RebuildAtTheEnd { get; set; } = true;
    /// <summary>
    /// Read once from the process command line when the object is constructed. Setting the property
    /// afterwards replaces that value.
    /// </summary>
    public bool DoNotCaptureStdio { get; set; } = hasCmdLineFlag("--do-not-capture-stdio");
  }
}
