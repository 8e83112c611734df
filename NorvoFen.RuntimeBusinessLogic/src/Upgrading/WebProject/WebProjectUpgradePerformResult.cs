using System;
using System.Collections.Generic;
using System.Linq;
using Ralvenor.VoyagerLibrary.Logging;
using Ralvenor.VoyagerLibrary.Tools;
using MoreLinq;








namespace NorvoFen.RuntimeBusinessLogic.Upgrading.WebProject
{
  /// <summary>
  /// Collects everything an upgrade run produced: entries for the end user, exceptions, and data
  /// for reporting.
  /// </summary>
  public sealed class WebProjectUpgradePerformResult
  {
    public List<Exception> Exceptions { get; set; } = new List<Exception>();

    /// <summary>
    /// Returns only the first exception, or null when the list is null or empty. Any later
    /// exceptions are ignored here.
    /// </summary>
    public Exception GetException()
    {
      var exceptions = Exceptions;
      if (exceptions != null && exceptions.Count > 0)
      {
        return Exceptions[0];
      }

      return null;
    }

    /// <summary>
    /// True when there is end-user text, an error or warning entry, or an ignored validation
    /// exception. Info entries alone do not count, so a result holding only infos has nothing to
    /// show.
    /// </summary>
    public bool AnythingToShowToEndUser
    {
      get
      {
        return
          !String.IsNullOrWhiteSpace(EndUserInfos) ||
          ((ErrorsAndWarnings.Count > 0 && hasWarningsOrErrors) ||
          (IgnoredValidationExceptions != null && IgnoredValidationExceptions.Count > 0));
      }
    }

    /// <summary>
    /// Throws if ErrorsAndWarnings was set to null, since no null check is made here.
    /// </summary>
    bool hasWarningsOrErrors
    {
      get
      {
        return
          ErrorsAndWarnings.Any(i => i.Type == WebProjectUpgradeResultEntryType.Error
                                      || i.Type == WebProjectUpgradeResultEntryType.Warning);
      }
    }

    /// <summary>
    ///   The project path.
    /// </summary>
    public string ProjectBasePath { get; set; }

    /// <summary>
    /// Kept separately from ProjectBasePath, which may point to another folder after the upgrade.
    /// </summary>
    public string OriginalSourceProjectBasePath { get; set; }

    /// <summary>
    ///   If cancelled.
    /// </summary>
    public bool Cancelled { get; set; }

    /// <summary>
    ///   To show to the end user or not, in the ASPNET UpgradePage.html. 
    /// </summary>
    public bool HasErrors
    {
      get
      {
        // Error entries only. The warning and info checks that follow scan the same list for their
        // own type.
        return ErrorsAndWarnings.Any(i => i.Type == WebProjectUpgradeResultEntryType.Error);
      }
    }

    public bool HasWarnings
    {
      get
      {
        return ErrorsAndWarnings.Any(i => i.Type == WebProjectUpgradeResultEntryType.Warning);
      }
    }

    public bool HasInfos
    {
      get
      {
        return ErrorsAndWarnings.Any(i => i.Type == WebProjectUpgradeResultEntryType.Info);
      }
    }

    /// <summary>
    ///   Well, don't show these stuff to the end user,
    ///   them don't understand.
    /// </summary>
    public List<Exception> IgnoredValidationExceptions { get; set; } = new List<Exception>();

    /// <summary>
    ///   To show to the end user or not, in the ASPNET UpgradePage.html. 
    /// </summary>
    public string EndUserInfos { get; set; }


    public bool IsMajorVersionUpgrade { get; set; }
    public bool NeedLegacyConverter { get; set; }

    /// <summary>
    ///   What to send to our servers instead of regular zip filemanager stuff.
    ///   Thats usefull when an error occurred during upgrading where the regular backup of the project
    ///   cannot be used. So we will copy the project to a (possibly unreliable) location and sent
    ///   a subset of files from there. We need to do that for later analysis when the user cannot provide
    ///   the complete project.
    /// </summary>
    public string TemporaryProjectOnErrorFolderPath { get; set; }


    /// <summary>
    ///   We always send the Upgrade.log, AboutThis.html, Cache.txt, CachePerformance.txt and UpgradeBackupRemarks.txt to our server.
    ///   But in some cases we want to send more files like InvnalidFiles.txt, DownloadedWidgets.txt, DownloadedLayouts.txt, gRpcServer.log, gRpcServerError.log and
    ///   Before/AfterExecute/gRpcServer(Error).log files.
    ///   This is a relative path list to the Project folder. For example:
    ///   "Temp/Invalids/Skins/[0] Original/Skin-Configuration.xml".
    /// </summary>
    public string[] AdditionalFilesToSendDuringProjectReporting { get; set; }


    /// <summary>
    /// Rebuild recommendation handed back to the caller; this class only stores it.
    /// </summary>
    public WebProjectUpgradeResultRebuildType WebProjectUpgradeResultRebuildSuggestion { get; set; }


    /// <summary>
    ///   To show to the end user or not, in the ASPNET UpgradePage.html. 
    /// </summary>
    public List<WebProjectUpgradeErrorWarningInfo> ErrorsAndWarnings { get; set; } = new List<WebProjectUpgradeErrorWarningInfo>();


    /// <summary>
    /// Null unless the upgrade ran an external process; callers must check before reading exit code
    /// or path.
    /// </summary>
    public WebProjectUpgradePerformResultExternalProcessInfos ExternalProcessInfos { get; set; }



    /// <summary>
    /// Typed as object, so callers must cast it to whatever type they stored.
    /// </summary>
    public object OriginalExtResult { get; set; }
  }
}
