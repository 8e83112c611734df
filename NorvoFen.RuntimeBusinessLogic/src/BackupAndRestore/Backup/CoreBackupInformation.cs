using System.IO;
using System.Threading;
using Ralvenor.VoyagerLibrary.Common.IO;

namespace NorvoFen.RuntimeBusinessLogic.BackupAndRestore.Backup
{
  /// <summary>
  /// Options for one CreateBackupAsync call; the Include flags only matter when
  /// CopyWholeProjectRootTree is false.
  /// </summary>
  public sealed class CoreBackupInformation
  {
    /// <summary>
    /// Destination folder path. Mustn't be null.
    /// </summary>
    public DirectoryInfo BackupDestinationFolderPath
    {
      get;
      set;
    }
    /// <summary>
    /// If true, the default user folder (ie. baseDirectory) is copied as a whole.
    /// </summary>
    public bool CopyWholeProjectRootTree
    {
      get;
      set;
    }
    /// <summary>
    /// If <see cref="CopyWholeProjectRootTree"/> is false, then.
    /// </summary>
    public bool IncludeMedia
    {
      get;
      set;
    }
    /// <summary>
    /// If <see cref="CopyWholeProjectRootTree"/> is false, then.
    /// </summary>
    public bool IncludeTemplates
    {
      get;
      set;
    }
    /// <summary>
    /// If <see cref="CopyWholeProjectRootTree"/> is false, then.
    /// </summary>
    public bool IncludeOutputFolder
    {
      get;
      set;
    }
    /// <summary>
    /// If <see cref="CopyWholeProjectRootTree"/> is false, then.
    /// </summary>
    public bool IncludeCurrentLayout
    {
      get;
      set;
    }
    /// <summary>
    /// Try to publish to the last known web server configuration?
    /// </summary>
    public bool WantPublishToWebServer
    {
      get;
      set;
    }
    /// <summary>
    /// Undocumented flag; its effect comes from the code that reads it.
    /// </summary>
    public bool DownloadOnlineData
    {
      get;
      set;
    }
    /// <summary>
    /// Should I copy the project to a regular destination (such as the web server)?
    /// </summary>
    public bool WantRegularDestination
    {
      get;
      set;
    }
    /// <summary>
    /// Identifiers of the cloud locations.
    /// </summary>
    public string[] CloudLocationUniqueNames
    {
      get;
      set;
    }
    /// <summary>
    /// Callback for progress and optional cancel.
    /// </summary>
    public Cancelable Progress
    {
      get;
      set;
    }
    /// <summary>
    /// Regular .NET cancellation token for general cancel operations.
    /// </summary>
    public CancellationToken CancellationToken
    {
      // Linked with the method's own token when both can be cancelled; otherwise only the
      // cancellable one is used.
      get;
      set;
    }

    /// <summary>
    /// <para>True if the hosting system wants to suppress the .NET object DBCacheScavengingPauser.</para>
    /// <para>False if not.</para>
    /// </summary>
    public bool DisableDbScaveningPauser 
    {
      // Pausing cache cleanup keeps the database files from changing while they are being copied.
      get;
      set;
    }
    /// <summary>
    /// <para>True if the backup process should re-open the project after the backup.</para>
    /// <para>False if not.</para>
    /// </summary>
    public bool ReopenProjectAfterBackup 
    {
      get;
      set;
    }
    /// <summary>
    /// <para>True if the user wants not to overwrite cloud archives in order to keep versions.</para>
    /// <para>False if this application should overwrite cloud archives.</para>
    /// </summary>
    public bool KeepDestination
    {
      // Only concerns cloud archives; local destinations are not governed by this flag.
      get;
      set;
    }
    /// <summary>
    /// <para>True if the backup should contain the user layouts and widgets folders.</para>
    /// <para>False if not.</para>
    /// </summary>
    public bool WantBackupUserLayoutsAndWidgets
    {
      get;
      set;
    }
  }
}
