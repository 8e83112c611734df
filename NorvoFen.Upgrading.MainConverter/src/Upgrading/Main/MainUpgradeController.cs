/*
 * Runs a whole project upgrade in three steps. It first checks that the project can be converted,
 * then reads the project's database version, and then runs the converters. The legacy converter
 * runs only for versions below 194; the new converter always runs after it. Both converters fill
 * the same info and result objects. The temporary folder named in the result is deleted at the
 * end, unless a non-cancellation error occurs and the caller asked to keep it.
 */
using System;
using ZetaLongPaths;
using NorvoFen.RuntimeBusinessLogic.BackupAndRestore.Backup;
using NorvoFen.Upgrading.ClientLibrary.Converter.Core;
using NorvoFen.Upgrading.NewConverterRuntime.Webbing;
using NorvoFen.Upgrading.NewConverterRuntime.Webbing.BruteChecks;
using NorvoFen.Upgrading.MainConverter.Upgrading.Legacy;
using NorvoFen.Upgrading.MainConverter.Upgrading.New;
using Ralvenor.VoyagerLibrary.Common;

namespace NorvoFen.Upgrading.MainConverter.Upgrading.Main
{
  internal static class MainUpgradeController
  {
    public static MainUpgradeResult Upgrade(MainUpgradeInformation info)
    {
      var result = new MainUpgradeResult();
      bool mustDeleteTemporaryFolder = true;
      try
      {
        // The checks run before any settings are read or changed, so a project that is too old or
        // has a disallowed layout fails before conversion starts.
        doConversionPossibleChecks(info);
        int dbVersion = getDbVersionAndFillMissingValues(info);
        // Example: DatabaseVersion "150" runs the legacy conversion and then the new one; "194" or
        // higher runs only the new conversion.
        if (dbVersion < 194)
          doLegacyConversion(info, result);
        doNewConversion(info, result);
      }
      catch (OperationCanceledException)
      {
        // Cancellation leaves mustDeleteTemporaryFolder true, so the temporary folder is still
        // removed.
        throw;
      }
      catch (Exception )
      {
        // Any other failure deletes the temporary folder only when KeepTemporaryProjectOnError is
        // false.
        mustDeleteTemporaryFolder = !info.KeepTemporaryProjectOnError;
        throw;
      }
      finally
      {
        // Runs on success as well, so a finished upgrade never leaves its temporary folder behind.
        if (mustDeleteTemporaryFolder)
          ZlpSafeFileOperations.SafeDeleteDirectory(result.TemporaryFolderPath);
      }
      return result;
    }

    private static void doLegacyConversion(MainUpgradeInformation info, MainUpgradeResult result) {
      var legacyConverter = new LegacyUpgradeController(info, result);
      legacyConverter.Upgrade();
    }

    private static void doNewConversion(MainUpgradeInformation info, MainUpgradeResult result) {
      var newConverter = new NewUpgradeController(info, result);
      newConverter.Upgrade();
    }

    private static void doConversionPossibleChecks(MainUpgradeInformation info) {
      var bruteTooOldChecker = new BruteTooOldChecker(info.WebProjectFileOrFolderPath);
      bruteTooOldChecker.CheckV09OrGreater();

      // A fully initialized host is needed only to reach the global layouts folder through its
      // FolderStorageManager.
      var host = new MinimumNewHost(info.RootInstallationFolderPath, info.AlternativePackagingBaseFolderPath);
      host.Initialize();
      // The cast is required because MinimumNewHost implements FolderStorageManager explicitly for
      // IBackupEnvironment.
      IBackupEnvironment backupEnvironment = host;
      var brutePackageLayoutChecker = new BruteValidLayoutChecker(backupEnvironment.FolderStorageManager.GlobalLayoutsFolder, info.WebProjectFileOrFolderPath);
      brutePackageLayoutChecker.Check(info.DisableCheckForAllowedLayout);
    }

    private static int getDbVersionAndFillMissingValues(MainUpgradeInformation info) {
      var settingsHelper = new WebProjectDynamicSettingsHelper(info.WebProjectFileOrFolderPath);
      string dbVersion = settingsHelper.GetValue("DatabaseVersion");
      int dbVersionNum = ConvertHelper.ToInt32(dbVersion);

      // The OR keeps a true value the caller already set. MajorUpgradeFromVersion on the next line
      // is always overwritten.
      info.IsMajorVersionUpgrade = info.IsMajorVersionUpgrade || WebProjectUpgradeHelper.GetIsMajorVersionUpgrade(dbVersionNum);
      info.MajorUpgradeFromVersion = WebProjectUpgradeHelper.GetMajorUpgradeFromVersion(info.MainVersion, dbVersionNum);
      return dbVersionNum;
    }
  }
}
