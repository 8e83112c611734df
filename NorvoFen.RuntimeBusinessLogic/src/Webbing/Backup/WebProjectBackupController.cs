/*
 * Builds one zip backup of a web project and can upload it to the project's publishing server. The
 * zip holds the project root files, the web folder, one XML dump per database table and, on
 * request, the output, template, layout and local variants folders. CreateScheduledBackup checks
 * the schedule kept in settings, calls CreateBackup, prunes this project's old archives and stamps
 * the last backup date. RestoreBackup works the other way: it copies the stationary receive folder
 * to a new folder under the projects folder, extracts the archive over it and reloads the project
 * from there. Every backup option lives in the project's SettingsDynamic under "CreateBackup."
 * keys. Long loops poll the Cancelable delegate and throw CancelOperationException when the user
 * cancels.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Template.Layouts.Snapshots;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.RuntimeBusinessLogic.Database;
using NorvoFen.RuntimeBusinessLogic.Publishing;
using NorvoFen.RuntimeBusinessLogic.Rendering;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.TemplateWebbingConnection;
using NorvoFen.RuntimeBusinessLogic.Template;
using NorvoFen.RuntimeBusinessLogic.Template.Layouts;
using NorvoFen.RuntimeBusinessLogic.Webbing.Styles;
using NorvoFen.RuntimeBusinessLogic.Webbing.PublishingSettings;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Create;
using NorvoFen.RuntimeBusinessLogic.Webbing.ProjectStorage;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.EnterpriseLibrary.Logging;
using SyvaZa.Runtime.Main;
using SyvaZa.Runtime.Protocols.Base;
using Ralvenor.EnterpriseLibrary.Common.IO;
using Ralvenor.EnterpriseLibrary.Common;
using System.Drawing;
using NorvoFen.RuntimeBase.Caching;
using System.Drawing.Imaging;
using ICSharpCode.SharpZipLib.Zip;
using Ralvenor.EnterpriseLibrary.Common.IO.Compression;
using Image = System.Drawing.Image;
using FileAttributes = ZetaLongPaths.Native.FileAttributes;
using ZetaLongPaths;
using NorvoFen.RuntimeBase.Files;
using NorvoFen.RuntimeBase.ThreadPooling;

// ReSharper disable StringLiteralTypo

// ReSharper disable once CheckNamespace
namespace NorvoFen.RuntimeBusinessLogic.Webbing.Backup
{
  /// <summary>
  /// Holds the project, environment and host given at construction. Option properties read and
  /// write the project's own dynamic settings, so changing an option changes that project's stored
  /// settings.
  /// </summary>
  public class WebProjectBackupController
  {
    private readonly WebProject _webProject;
    /// <summary>
    /// Supplies the default backup folder, the stationary receive folder copied on restore, and the
    /// ReloadWebProjectOnFolderPathChange flag that CreateBackup switches off while it runs.
    /// </summary>
    private readonly IBackupEnvironment _backupEnvironment;
    private readonly IRuntimeBusinessLogicHost _host;

    public WebProjectBackupController(
      WebProject webProject, IBackupEnvironment backupEnvironment,
      IRuntimeBusinessLogicHost host)
    {
      this._webProject = webProject;
      this._backupEnvironment = backupEnvironment;
      this._host = host;
    }

    /// <summary>
    /// Matches every archive name CreateBackup writes, for any project, because all of them start
    /// with "Backup - " and end with ".zip".
    /// </summary>
    public const string AllBackupsSearchFileNameWildcard =
      "Backup - *.zip";

    /// <summary>
    /// Public entry point. It never forces a run, so nothing happens unless
    /// ShouldCreateScheduledBackupNow reports that the interval has passed.
    /// </summary>
    public void CreateScheduledBackup(Cancelable progress,
      OutputInformation outputInformation)
    {
      this.CreateScheduledBackup(progress, false);
    }

    /// <summary>
    /// With force true the schedule check is skipped. The backup always uses the scheduled-backup
    /// options and DestinationFolderPath, not parameters from the caller.
    /// </summary>
    private void CreateScheduledBackup(Cancelable progress,
      bool force)
    {
      if (force || this.ShouldCreateScheduledBackupNow)
      {
        this.CreateBackup(
          DestinationFolderPath, this.ScheduledBackupIncludeMedia,
          this.ScheduledBackupIncludeTemplates,
          this.ScheduledBackupIncludeOutputFolder,
          this.BackupCurrentLayoutFolder,
          this.PublishToFtp, progress);

        // CreateBackup swallows cancellation, so the delegate is polled again here. Without this
        // check a canceled run would still prune old archives and be stamped as done.
        if ((progress != null)
            &&
            (progress.Invoke() == CancelMode.Canceled))
        {
          throw new CancelOperationException();
        }

        if (this.ScheduledBackupDeleteOldBackups)
        {
          // Only archives whose names carry this project's title are pruned, so backups of
          // other projects in the same folder are kept.
          string fileNameLike = "Backup - " + this.getTitleForFileName()
                                + " - " + "*" + ".zip";

          // Archives older than four backup intervals are deleted. With the default frequency of 7
          // days that is 4 × 7 = 28, so only files last written more than 28 days ago qualify.
          var beforeDate = DateTime.Now.AddDays(
            -KeepOldBackupsFactor *
            this.ScheduledBackupFrequencyDays);

          foreach (var fileInDestinationFolder in
            this.DestinationFolderPath.GetFiles(fileNameLike))
          {
            if ((progress != null)
                &&
                (progress.Invoke() == CancelMode.Canceled))
            {
              throw new CancelOperationException();
            }
            // The wildcard also matches longer titles that begin with this one. For example, a
            // project titled "Site - Shop" matches "Backup - Site - *.zip". So the name extracted
            // from the file, with its date stamp removed, must equal this title, ignoring case.
            if (fileInDestinationFolder.LastWriteTime <
                beforeDate && string.Equals(ExtractWebProjectNameFromZipFileName(
                  fileInDestinationFolder.Name, true), this.getTitleForFileName(),
                  StringComparison.OrdinalIgnoreCase))
            {
              SafeFileOperations.SafeDeleteFile(
                fileInDestinationFolder.FullName);
            }
          }
        }

        // Reached only when no exception left the steps above. A canceled or failed run keeps the
        // previous date and is tried again on the next check.
        this.MarkScheduledBackupCreated();
      }
    }

    /// <summary>
    /// Number of backup intervals an archive is kept before pruning deletes it.
    /// </summary>
    private const int KeepOldBackupsFactor = 4;

    /// <summary>
    /// Collects file and database entries into one CompressHeterogeneousInfos list, writes them as
    /// a single zip into backupDestinationFolderPath and optionally uploads that file.
    /// Cancellation, direct or wrapped, is swallowed; other exceptions propagate. In every case the
    /// project is reloaded from its base folder and the reload flag is restored.
    /// </summary>
    public void CreateBackup(ZlpDirectoryInfo backupDestinationFolderPath,
      bool includeMedia,
      bool includeTemplates, bool includeOutputFolder,
      bool includeCurrentLayout,
      bool wantPublishToWebServer,
      Cancelable progress)
    {
      // Saved so that both finally blocks can put the caller's value back.
      bool reloadWebProjectOnFolderPathChange =
        this._backupEnvironment.ReloadWebProjectOnFolderPathChange;

      // The pauser's scope covers the whole backup, including the project reload in the inner
      // finally block.
      using (var dbCacheScavengingPauser =
        new DBCacheScavengingPauser(true,
          this._host.SqlCacheManager, this._webProject, false))
      {
        try
        {
          // Stays false until the project has been reloaded in the inner finally block.
          this._backupEnvironment.ReloadWebProjectOnFolderPathChange =
            false;

          // Remembers the Jet connection strings closed here so the inner finally block reopens
          // exactly those.
          var mdbConnStrList =
            new List<SmartConnectionString>();
          if (this._webProject.DatabaseInformation.DatabaseType ==
              WebDatabaseType.Jet)
          {
            var mdbConnStr =
              this._webProject.DatabaseInformation.ConnectionString;

            // Connections with this connection string are closed before the project files are
            // collected, and reopened in the finally block.
            ConnectionPoolGuardingConnection.CloseAllSimilar(
              mdbConnStr);

            mdbConnStrList.Add(mdbConnStr);
          }
          else if (this._webProject.DatabaseInformation.DatabaseType ==
                   WebDatabaseType.VistaDB)
          {
            // a MDB file could be opened too!!
            // they build funny kind of "shadow-file" like "SomeMDB.mdb(-25936)" and
            // those are deleted too! how creepy!
            // so we need preparation when trying to opening the MDB file 
            // just after this!

            closeVistaDB(this._webProject.DatabaseInformation.
              DatabaseFilePath.FullName);
          }

          try
          {
            // Gathers entries from every source below. Nothing is written to disk until
            // CompressHeterogeneousToFile runs.
            CompressHeterogeneousInfos compressInfos =
              new CompressHeterogeneousInfos();

            // Takes only the files directly in the project root; its subfolders are not walked
            // here.
            this.doCollectFiles(compressInfos,
              this._webProject.SettingsGeneral.TryGetProjectRoot(),
              false, progress);

            // includeMedia doubles as the recursion flag. Without it only the files directly in
            // the web folder are taken, not those in its subfolders.
            this.doCollectFiles(compressInfos,
              this._webProject.SettingsGeneral.WebFolder,
              includeMedia, progress);

            // Adds one XML entry per table under Database-Dump/, read through DataQuerier rather
            // than copied from the database files.
            this.doCollectDatabaseContent(compressInfos, progress);

            if (includeOutputFolder)
            {
              // The output folder is always collected with all its subfolders.
              this.doCollectFiles(compressInfos,
                this._webProject.SettingsOutput.GetOutputBaseFolder(),
                true, progress);
            }

            if (includeTemplates)
            {
              var templates =
                this._webProject.SettingsTemplateLink.TemplateLinks;
              // A null TemplateLinks list just means no templates are added.
              if (templates != null)
              {
                foreach (WebSettingsTemplateLink linkedTemplate
                  in
                  templates)
                {
                  // the folder that contains the info
                  // WebSettingsTemplateLink.TemplateInfoFilePath
                  // we can take that, because a template is always contained
                  // in its own folder!
                  // the template folder should contain info, layout and variants.
                  // perhaps the user likes to install a template that does
                  // not contain all these elements.

                  this.doCollectFiles(compressInfos,
                    linkedTemplate.TemplateFolder, true, progress);
                }
              }
            }

            if (includeCurrentLayout)
            {
              var layout =
                this._webProject.SettingsLayout.Layout;
              // With no layout set, only the local variants folder below is collected.
              if (layout != null)
              {
                this.doCollectFiles(compressInfos,
                  layout.BaseFolderPath, true, progress);
              }

              // might be outside of project, as it is often the case
              // when the local variants folder is imported from
              // an Open-Source template.
              this.doCollectFiles(compressInfos,
                this._webProject.SettingsGeneral.LocalVariantsFolder,
                true, progress);
            }

            // Produces "Backup - <title> - yyyy-MM-dd HH_mm_ss - <32 hex
            // digits>.zpautobackup.zip". Pruning and ExtractWebProjectNameFromZipFileName depend
            // on this layout, and the GUID keeps two backups made in the same second apart.
            var backupZipFileName = string.Format(
              "Backup - {0} - {1} - {2}.zpautobackup.zip",
              this.getTitleForFileName(),
              DateTime.Now.ToString("yyyy-MM-dd HH_mm_ss"),
              Guid.NewGuid().ToString("N"));


            var backupZipFilePath =
              PathHelper.Combine(backupDestinationFolderPath.FullName,
                backupZipFileName);

            // Repeated because the table dump has queried the database since the first close.
            if (this._webProject.DatabaseInformation.DatabaseType ==
                WebDatabaseType.VistaDB)
            {
              // For the second time: :-(
              closeVistaDB(this._webProject.DatabaseInformation.
                DatabaseFilePath.FullName);
            }

            // The archive file is created only here, after every source has been collected.
            CompressionHelper.CompressHeterogeneousToFile(
              compressInfos, progress, backupZipFilePath);

            WebPublishingServer server =
              this._webProject.SettingsPublishing.PublishingServer;

            // Uploading needs both the caller's request and a configured publishing server.
            // Otherwise the zip stays only in the destination folder.
            if (wantPublishToWebServer && (server != null))
            {
              // we should publish the backup to the web server

              PublishingEngineConfigFactory engineConfigFactory =
                new PublishingEngineConfigFactory(server,
                  new Publishing.Testing.SimpleWwwAddressHolder(this._webProject.SettingsGeneral.WwwAddress),
                  new MinimalPublishingEventSink(progress));

              // The engine reports its events to MinimalPublishingEventSink, which polls progress
              // on each one, so canceling aborts the upload through CancelOperationException.
              BasePublishingEngine basePuberEngine =
                engineConfigFactory.GetConfiguredPublishingEngine();

              try
              {
                basePuberEngine.Open(new OpenInformation());

                // For WholeProjectFolder servers, the folder that contains the new zip is sent as
                // a whole. Other servers receive only the archive file itself.
                if (server.UploadBlockStyle ==
                    WebPublishingProtocolUploadBlockStyle.
                      WholeProjectFolder)
                {
                  SendFolderInformation sendFolderInfo =
                    new SendFolderInformation();

                  sendFolderInfo.Folders.Add(
                    new SingleSendFolderInformation
                    {
                      LocalFolderPath =
                        ZlpPathHelper.GetDirectoryPathNameFromFilePath(
                          backupZipFilePath),
                      RemoteFolderPath = server.ServerFolder
                    });

                  basePuberEngine.SendFolder(sendFolderInfo);
                }
                else
                {
                  SendFileInformation sendFileInfo =
                    new SendFileInformation();

                  sendFileInfo.Files.Add(
                    new SingleSendFileInformation
                    {
                      LocalFilePath = backupZipFilePath,
                      RemoteFolderPath = server.ServerFolder
                    });

                  basePuberEngine.SendFile(sendFileInfo);
                }
              }
              finally
              {
                // Runs even if Open or a send throws.
                basePuberEngine.Dispose();
              }
            }
          }
            // Eliminating:
            // 
            // Test 'BackendTests.WebProjectTests' failed: BackendTests.WebProjectTests.BackupTest 
            // Ralvenor.EnterpriseLibrary.Common.IO.CancelOperationException : Vorgang wurde abgebrochen.
            // 
            // when the user cancelles the operation through the dialog.
          catch (CancelOperationException)
          {
            // ignore
          }
          catch (Exception ex)
          {
            // A cancellation wrapped inside another exception is ignored as well. Any other
            // failure is rethrown after the finally block has run.
            if (ex.GetInnermostExceptionOfType(typeof(CancelOperationException)) is CancelOperationException)
            {
              // also ignore
            }
            else
            {
              throw;
            }
          }
          finally
          {
            // Runs after success, cancellation and failure alike.
            if (this._webProject.DatabaseInformation.DatabaseType ==
                WebDatabaseType.Jet)
            {
              // let's open all similar database connections
              // and reset the timeout counter.
              foreach (var mdbConnStr in mdbConnStrList)
              {
                ConnectionPoolGuardingConnection.OpenAllSimilar(
                  mdbConnStr);
              }
            }

            this._backupEnvironment.
              ReloadWebProjectOnFolderPathChange =
              reloadWebProjectOnFolderPathChange;
            // The project is reloaded from its base folder after every attempt. The reload flag
            // has already been restored at this point.
            this
              ._webProject.Load(new FileOrDirectoryInfo(
                this._webProject.SettingsGeneral.BaseFolder));
          }
        }
        finally
        {
          // Restores the flag even if a step before the inner try throws, such as closing
          // connections.
          this._backupEnvironment.
            ReloadWebProjectOnFolderPathChange =
            reloadWebProjectOnFolderPathChange;
        }
      }
    }

    /// <summary>
    /// Applies the same folder-name cleanup as project creation, so the title can appear in a file
    /// name. New archives are named with it, and pruning matches against it.
    /// </summary>
    private string getTitleForFileName()
    {
      return WebProjectCreationController.MakeValidFolderName(
        this._host, this._webProject.SettingsGeneral.Title);
    }

    /// <summary>
    /// Clears the engine's connection list and all provider pools twice, packs the database file at
    /// fullName, then clears both twice again. CreateBackup calls it before collecting files and
    /// again before writing the zip.
    /// </summary>
    private static void closeVistaDB(string fullName)
    {
      VistaDB.DDA.VistaDBEngine.Connections.Clear();
      VistaDB.Provider.VistaDBConnection.ClearAllPools();
      VistaDB.DDA.VistaDBEngine.Connections.Clear();
      VistaDB.Provider.VistaDBConnection.ClearAllPools();

      VistaDB.Provider.VistaDBConnection.PackDatabase(fullName);
      VistaDB.DDA.VistaDBEngine.Connections.Clear();
      VistaDB.Provider.VistaDBConnection.ClearAllPools();
      VistaDB.DDA.VistaDBEngine.Connections.Clear();
      VistaDB.Provider.VistaDBConnection.ClearAllPools();
    }

    /// <summary>
    /// Each table returned by GetTableNames becomes one zip entry. Cancellation is checked before
    /// each table.
    /// </summary>
    private void doCollectDatabaseContent(
      CompressHeterogeneousInfos compressInfos, Cancelable progress)
    {
      var tableNames =
        this._webProject.DataQuerier.GetTableNames();

      foreach (var tableName in tableNames)
      {
        pumpProgress(progress);

        this.doCollectDatabaseTableContent(
          tableName, compressInfos, progress);
      }
    }

    private void doCollectDatabaseTableContent(string tableName,
      CompressHeterogeneousInfos compressInfos, Cancelable progress)
    {
      // Cancellation is checked between the query, the serialization and adding the entry.
      pumpProgress(progress);

      // Any ']' in the name is doubled so the name stays inside its brackets. For example, a]b
      // becomes [a]]b].
      var table =
        this._webProject.DataQuerier.ExecuteTable(
          string.Format("SELECT * FROM [{0}]",
            tableName == null ? null : tableName.Replace("]", "]]")));

      pumpProgress(progress);

      var xmlString = serializeTableToString(table, tableName);

      pumpProgress(progress);

      // A StringWriter-based document declares utf-16. The declaration is rewritten to utf-8 to
      // match the UTF-8 bytes actually stored.
      compressInfos.AddBytes(
        Encoding.UTF8.GetBytes(changeEncoding(xmlString, "utf-16",
          "utf-8")),
        string.Format("Database-Dump/database-table-{0}.xml", tableName));
    }

    /// <summary>
    /// Replaces every occurrence of encoding="old" with encoding="new", wherever it appears in the
    /// text. Null or empty input is returned unchanged.
    /// </summary>
    private static string changeEncoding(string raw, string oldEncoding,
      string newEncoding)
    {
      if (string.IsNullOrEmpty(raw))
      {
        return raw;
      }

      return raw.Replace(string.Format("encoding=\"{0}\"", oldEncoding),
        string.Format("encoding=\"{0}\"", newEncoding));
    }

    /// <summary>
    /// Writes an indented XML document whose &lt;data&gt; root holds the table's own
    /// IXmlSerializable output. A null table gives null.
    /// </summary>
    private static string serializeTableToString(DataTable table,
      string tableName)
    {
      if (table == null)
      {
        return null;
      }

      using (var writer = new StringWriter())
      {
        using (var xmlTextWriter = new XmlTextWriter(writer))
        {
          // Setting the name first makes the written XML carry the real table name.
          table.TableName = tableName;

          xmlTextWriter.Formatting = Formatting.Indented;
          xmlTextWriter.WriteStartDocument();
          xmlTextWriter.WriteStartElement("data");
          ((System.Xml.Serialization.IXmlSerializable) table).WriteXml(
            xmlTextWriter);
          xmlTextWriter.WriteEndElement();
          xmlTextWriter.WriteEndDocument();
          xmlTextWriter.Flush();
          // Closing the XML writer pushes the rest of the document into the StringWriter before
          // its text is read.
          xmlTextWriter.Close();
          writer.Flush();
          return writer.ToString();
        }
      }
    }

    /// <summary>
    /// Shared cancel check. A null delegate means the operation cannot be canceled.
    /// </summary>
    private static void pumpProgress(Cancelable progress)
    {
      if ((progress != null)
          &&
          (progress.Invoke() == CancelMode.Canceled))
      {
        throw new CancelOperationException();
      }
    }

    /// <summary>
    /// Restore a backup from a .zip file
    /// </summary>
    public string RestoreBackup(ZlpFileInfo backupZipFilePath,
      string newWebName, Cancelable progress)
    {
      // The name must be non-empty. It is cleaned into a folder name under the host's projects
      // folder, and that full path is returned.
      if (string.IsNullOrEmpty(newWebName))
      {
        throw new ArgumentNullException("newWebName");
      }

      var newWebFolderPathName = WebProjectCreationController.MakeValidFolderName(
        this._host, newWebName);

      var newWebFolderPath =
        PathHelper.Combine(this._host.ProjectsFolder.FullName,
          newWebFolderPathName);

      if ((progress != null)
          &&
          (progress.Invoke() == CancelMode.Canceled))
      {
        throw new CancelOperationException();
      }

      // The current project is closed first; the finally block loads this same project object from
      // the new folder.
      if (this._webProject != null)
      {
        this._webProject.Close(WaitFinishedInfo.MainGroup, false);
      }

      try
      {
        // copy the whole stationary receive web project folder
        // to the new folder name

        var sourcePath =
          _backupEnvironment.StationaryReceiveProjectFolder;
        // The stationary receive folder serves as a skeleton. When it exists, its tree is copied
        // first, with hidden and system entries left out by CopySink, and zip entries then add
        // files or overwrite copied ones.
        if (sourcePath.Exists)
        {
          ProducerFileHelper.CopyFolderTree(
            sourcePath, new ZlpDirectoryInfo(newWebFolderPath),
            new CopySink(progress));
        }

        string targetBaseFolderPath =
          newWebFolderPath;

        // Normalized to exactly one trailing separator, so the prefix test below cannot accept a
        // sibling folder, such as "MyWeb2" for "MyWeb".
        var fullTargetBaseFolderPath =
          Path.GetFullPath(targetBaseFolderPath).TrimEnd('\\', '/') +
          Path.DirectorySeparatorChar;

        using (var backupFileStream =
          File.OpenRead(backupZipFilePath.FullName))
        {
          using (var zipStream = new ZipInputStream(backupFileStream))
          {
            ZipEntry zipEntry;

            while ((zipEntry = zipStream.GetNextEntry()) != null)
            {
              if ((progress != null)
                  &&
                  (progress.Invoke() == CancelMode.Canceled))
              {
                throw new CancelOperationException();
              }

              var filePath =
                PathHelper.GetAbsolutePath(
                  zipEntry.Name, targetBaseFolderPath);

              // Entries whose full path falls outside the new project folder, for example names
              // containing "..", are skipped and not extracted.
              if (!Path.GetFullPath(filePath).StartsWith(
                fullTargetBaseFolderPath,
                StringComparison.OrdinalIgnoreCase))
              {
                continue;
              }

              var directoryName =
                ZlpPathHelper.GetDirectoryPathNameFromFilePath(
                  filePath);

              // Parent folders are created for each entry, because an entry's folders need not
              // appear in the archive before its files.
              if (directoryName != null)
              {
                new ZlpDirectoryInfo(directoryName).CheckCreate();
              }

              // File.Create replaces any copy taken from the stationary folder. The entry is then
              // copied in chunks of up to 4096 bytes until Read returns 0.
              using (var fileStream = File.Create(filePath))
              {
                int simpleSize = 4096;
                var buffer = new byte[simpleSize];

                while (true)
                {
                  // simpleSize is reused here as the number of bytes actually read.
                  simpleSize = zipStream.Read(buffer, 0, buffer.Length);
                  if (simpleSize <= 0)
                  {
                    break;
                  }

                  fileStream.Write(buffer, 0, simpleSize);
                }
              }
            }
          }
        }
      }
      catch (Exception)
      {
        // in case something did not work, we'd like to remove the folder,
        // as we have always done so.

        SafeFileOperations.SafeDeleteDirectory(newWebFolderPath);

        // Cancellation also lands in this catch. A canceled restore therefore removes the new
        // folder and still propagates CancelOperationException.
        throw;
      }
      finally
      {
        if (this._webProject != null)
        {
          this._webProject.Load(
            new FileOrDirectoryInfo(newWebFolderPath));
        }
      }

      return newWebFolderPath;
    }

    // ReSharper disable StringLiteralTypo

    /// <summary>
    /// Extract the web project's name from a .zip backup file name
    /// </summary>
    /// <param name="zipFileName">The file name of the zip file.</param>
    /// <param name="removeDatePartToo">If true, the datetime part will be removed, too.</param>
    /// <returns></returns>
    public static string ExtractWebProjectNameFromZipFileName(
      string zipFileName, bool removeDatePartToo)
    {
      // Null or empty input comes back unchanged.
      if (string.IsNullOrEmpty(zipFileName))
      {
        return zipFileName;
      }

      // Names that don't start with "Backup - " are returned whole, with only the date stamp
      // removed when requested.
      if (zipFileName.IndexOf("Backup - ",
            StringComparison.InvariantCultureIgnoreCase) != 0)
      {
        if (!removeDatePartToo)
        {
          return zipFileName;
        }

        return removeDatePart(zipFileName);
      }

      // The last " - " separates the title and its timestamp from the GUID, and titles may
      // themselves contain " - ". For example, "Backup - Site - <stamp> - <guid>.zip" yields "Site
      // - <stamp>", and then "Site" once the date is removed.
      int index =
        zipFileName.LastIndexOf(" - ",
          StringComparison.InvariantCultureIgnoreCase);

      // An index of 9 or less means there is no separator after the prefix. For example, in
      // "Backup - Site.zip" the only " - " is at 6, so the whole name is kept.
      if ((index <= 0) || index <= "Backup - ".Length)
      {
        if (!removeDatePartToo)
        {
          return zipFileName;
        }

        return removeDatePart(zipFileName);
      }

      string webProjectName = zipFileName.Substring("Backup - ".Length,
        index - "Backup - ".Length);

      if (!removeDatePartToo)
      {
        return webProjectName;
      }

      return removeDatePart(webProjectName);
    }

    /// <summary>
    /// Removes every " - yyyy-MM-dd HH_mm_ss" stamp, the format CreateBackup writes. Text without
    /// such a stamp is returned unchanged.
    /// </summary>
    private static string removeDatePart(string webProjectName)
    {
      Regex regEx =
        new Regex(@" \- \d{4}\-\d{2}\-\d{2} \d{2}_\d{2}_\d{2}");

      return regEx.Replace(webProjectName, string.Empty);
    }

    /// <summary>
    /// Each option below is read from the project's dynamic settings, with the second ConvertHelper
    /// argument as the default; here it is true.
    /// </summary>
    public bool WantScheduledBackup
    {
      get
      {
        return
          ConvertHelper.ToBoolean(
            this._webProject.SettingsDynamic["CreateBackup.WantScheduledBackup"],
            true);
      }
      set
      {
        this._webProject.SettingsDynamic["CreateBackup.WantScheduledBackup"] =
          value;
      }
    }

    public bool ScheduledBackupIncludeMedia
    {
      get
      {
        return ConvertHelper.ToBoolean(
          this._webProject.SettingsDynamic["CreateBackup.ScheduledBackupIncludeMedia"],
          true);
      }
      set
      {
        this._webProject.SettingsDynamic["CreateBackup.ScheduledBackupIncludeMedia"] =
          value;
      }
    }

    public bool ScheduledBackupIncludeTemplates
    {
      get
      {
        return
          ConvertHelper.ToBoolean(
            this._webProject.SettingsDynamic["CreateBackup.ScheduledBackupIncludeTemplates"],
            true);
      }
      set
      {
        this._webProject.SettingsDynamic["CreateBackup.ScheduledBackupIncludeTemplates"]
          = value;
      }
    }

    public bool ScheduledBackupIncludeOutputFolder
    {
      get
      {
        // The only boolean option whose default is false, so output folders are left out unless
        // enabled.
        return
          ConvertHelper.ToBoolean(
            this._webProject.SettingsDynamic["CreateBackup.ScheduledBackupIncludeOutputFolder"],
            false);
      }
      set
      {
        this._webProject.SettingsDynamic["CreateBackup.ScheduledBackupIncludeOutputFolder"]
          = value;
      }
    }

    /// <summary>
    /// The value is stored relative to the environment's backup folder, and the backup folder
    /// itself is the default. The getter resolves the stored value against that folder and calls
    /// CheckCreate on the result every time it is read.
    /// </summary>
    public ZlpDirectoryInfo DestinationFolderPath
    {
      get
      {
        var initialPath =
          new ZlpDirectoryInfo(PathHelper.GetAbsolutePath(
            ConvertHelper.ToString(this._webProject.SettingsDynamic[
              "CreateBackup.DestinationFolderPath"], this._backupEnvironment.BackupFolder.FullName),
            this._backupEnvironment.BackupFolder.FullName));

        return initialPath.CheckCreate();
      }
      set
      {
        // Stores value as a path relative to the backup folder, which the getter later resolves
        // again.
        this._webProject.SettingsDynamic["CreateBackup.DestinationFolderPath"]
          = PathHelper.GetRelativePath(
            this._backupEnvironment.BackupFolder.FullName, value.FullName);
      }
    }

    public bool PublishToFtp
    {
      get
      {
        return ConvertHelper.ToBoolean(
          this._webProject.SettingsDynamic["CreateBackup.PublishToFtp"],
          true);
      }
      set
      {
        this._webProject.SettingsDynamic["CreateBackup.PublishToFtp"] =
          value;
      }
    }

    public bool BackupCurrentLayoutFolder
    {
      get
      {
        return ConvertHelper.ToBoolean(
          this._webProject.SettingsDynamic["CreateBackup.BackupCurrentLayoutFolder"],
          true);
      }
      set
      {
        this._webProject.SettingsDynamic["CreateBackup.BackupCurrentLayoutFolder"] =
          value;
      }
    }

    /// <summary>
    /// Days between scheduled backups, 7 by default. It also sets the pruning age through
    /// KeepOldBackupsFactor.
    /// </summary>
    public int ScheduledBackupFrequencyDays
    {
      get
      {
        return
          ConvertHelper.ToInt32(
            this._webProject.SettingsDynamic["CreateBackup.ScheduledBackupFrequencyDays"],
            7);
      }
      set
      {
        this._webProject.SettingsDynamic["CreateBackup.ScheduledBackupFrequencyDays"]
          = value;
      }
    }

    public bool ScheduledBackupDeleteOldBackups
    {
      get
      {
        return
          ConvertHelper.ToBoolean(
            this._webProject.SettingsDynamic["CreateBackup.ScheduledBackupDeleteOldBackups"],
            true);
      }
      set
      {
        this._webProject.SettingsDynamic["CreateBackup.ScheduledBackupDeleteOldBackups"]
          = value;
      }
    }

    public DateTime LastScheduledBackupDate
    {
      // Private getter, so outside code can only set the date; it is read by
      // ShouldCreateScheduledBackupNow.
      private get
      {
        return
          ConvertHelper.ToDateTime(this._webProject.SettingsDynamic["CreateBackup.LastScheduledBackupDate"]);
      }
      set
      {
        this._webProject.SettingsDynamic["CreateBackup.LastScheduledBackupDate"] =
          value;
      }
    }

    internal void MarkScheduledBackupCreated()
    {
      this.LastScheduledBackupDate = DateTime.Now;
    }

    /// <summary>
    /// True when scheduling is enabled and at least ScheduledBackupFrequencyDays have passed since
    /// the last stamp. For example, with a last backup at day 0 and a frequency of 7, a backup is
    /// due from day 7 on.
    /// </summary>
    public bool ShouldCreateScheduledBackupNow
    {
      get
      {
        if (this.WantScheduledBackup)
        {
          if (this.LastScheduledBackupDate.AddDays(this.
            ScheduledBackupFrequencyDays) <= DateTime.Now)
          {
            return true;
          }
        }

        return false;
      }
    }

    /// <summary>
    /// Adds each file in folderPath as a File entry unless it is hidden, a system file, or has a
    /// .ldb or .db extension. When folderPath lies under the project base folder, entry paths are
    /// relative to that folder; otherwise the folder's full path is kept. For example, base …\Site
    /// with folder …\Site\Media and file a.png gives Media\a.png.
    /// </summary>
    private void doCollectFiles(
      ICollection<CompressHeterogeneousInfo> infos,
      ZlpDirectoryInfo folderPath, bool recurseFolder,
      Cancelable progress)
    {
      if ((progress != null)
          &&
          (progress.Invoke() == CancelMode.Canceled))
      {
        throw new CancelOperationException();
      }

      int iterations = 0;
      foreach (var simpleFile in folderPath.GetFiles())
      {
        iterations++;

        // Polling only every tenth file keeps the check cheap in large folders. With 25 files it
        // runs at files 10 and 20.
        if (iterations%10 == 0)
        {
          if ((progress != null)
              &&
              (progress.Invoke() == CancelMode.Canceled))
          {
            throw new CancelOperationException();
          }
        }

        var fileAttributes =
          simpleFile.Attributes;

        // Lowercased and stripped of its dot, so "X.LDB" yields "ldb".
        var extension =
          simpleFile.Extension.
            Trim(new char[] {'.'}).
            ToLowerInvariant();

        if (
          // miss the JetShadow files = "xyz.mdb(-783)"
          !(extension == "ldb") &&
          !(extension == "db") &&

          // skip hidden files
          ((fileAttributes & FileAttributes.Hidden) == 0) &&
          // skip system files
          ((fileAttributes & FileAttributes.System) == 0)
          )
        {
          // compute relative file folder path!
          string webFolder =
            this._webProject.SettingsGeneral.BaseFolder.FullName;

          string folderPathFullName =
            folderPath.FullName;

          string subFolderPath;
          if (folderPathFullName.IndexOf(webFolder,
                StringComparison.InvariantCultureIgnoreCase) == 0)
          {
            subFolderPath = folderPathFullName.Substring(
              webFolder.Length).
              Trim(new char[] {'\\', '/'});
          }
          else
          {
            subFolderPath = folderPathFullName;
          }

          var relativeFilePath =
            PathHelper.Combine(subFolderPath, simpleFile.Name).
              TrimStart(new char[] {'/', '\\'});

          infos.Add(new CompressHeterogeneousInfo
          {
            Type = CompressHeterogeneousInfo.InfoType.File,
            FilePath = simpleFile.FullName,
            RelativeFilePath = relativeFilePath
          });
        }
      }

      // Subfolders are walked depth-first, always with recursion on, and all of them add to the
      // same list.
      if (recurseFolder)
      {
        foreach (var subfolder in
          folderPath.GetDirectories())
        {
          this.doCollectFiles(infos, subfolder, true,
            progress);
        }
      }
    }

    /// <summary>
    /// Turns each publishing event into a cancel check. OnLog also writes the message to the
    /// central log, prefixed with a tag for its direction.
    /// </summary>
    private class MinimalPublishingEventSink :
      IPublishingEventSink
    {
      private readonly Cancelable _progress;

      public MinimalPublishingEventSink(Cancelable progress)
      {
        this._progress = progress;
      }

      private void pumpProgress()
      {
        if ((this._progress != null) &&
            (this._progress.Invoke() == CancelMode.Canceled))
        {
          throw new CancelOperationException();
        }
      }

      #region IPublishingEventSink Members

      void IPublishingEventSink.OnUploadProgress(
        BasePublishingEngine sender,
        EventArgs args)
      {
        this.pumpProgress();
      }

      public void OnBatchUploadProgress(BasePublishingEngine engine,
        EventArgs args)
      {
        this.pumpProgress();
      }

      void IPublishingEventSink.OnStartUpload(BasePublishingEngine sender,
        EventArgs args)
      {
        this.pumpProgress();
      }

      void IPublishingEventSink.OnEndUpload(BasePublishingEngine sender,
        PublishingEventSinkEndUploadArgs args)
      {
        this.pumpProgress();
      }

      void IPublishingEventSink.OnLog(BasePublishingEngine sender,
        PublishingEventSinkLogArgs args)
      {
        this.pumpProgress();

        string extra;

        // Every direction gets a tag, and unknown values get [FTP-?].
        switch (args.Direction)
        {
          case LoggingEventArgs.DirectionType.FromClient:
            extra = "[FTP-C]";
            break;
          case LoggingEventArgs.DirectionType.FromServer:
            extra = "[FTP-S]";
            break;
          case LoggingEventArgs.DirectionType.Informative:
            extra = "[FTP-I]";
            break;
          case LoggingEventArgs.DirectionType.Other:
            extra = "[FTP-O]";
            break;
          default:
            extra = "[FTP-?]";
            break;
        }

        string message;

        if (string.IsNullOrEmpty(extra))
        {
          message = args.Message;
        }
        else
        {
          message = extra + " " + args.Message;
        }

        LogCentral.Current.LogInfo(message);
      }

      #endregion
    }

    /// <summary>
    /// Used while copying the stationary folder. It checks for cancellation on every callback, and
    /// its folder and file callbacks return true only for entries that are neither hidden nor
    /// system.
    /// </summary>
    private class CopySink : ICopyFileEventsSink2
    {
      private readonly Cancelable _progress;

      public CopySink(Cancelable progress)
      {
        this._progress = progress;
      }

      private void pumpProgress()
      {
        if ((this._progress != null) &&
            (this._progress.Invoke() == CancelMode.Canceled))
        {
          throw new CancelOperationException();
        }
      }

      #region ICopyFileEventsSink Members

      public void OnProgress(string sourcePath, int totalBytes)
      {
        this.pumpProgress();
      }

      public bool OnProgressFolder(
        DirectoryInfo sourceFolderPath,
        DirectoryInfo destinationFolderPath)
      {
        this.pumpProgress();

        // The System.IO attributes are cast to the long-path library's enum so the same flag test
        // as in doCollectFiles applies.
        FileAttributes fileAttributes = (FileAttributes)sourceFolderPath.Attributes;

        return (
          ((fileAttributes & FileAttributes.Hidden) == 0) &&
          ((fileAttributes & FileAttributes.System) == 0)
        );
      }

      public bool OnProgressFile(
        FileInfo sourceFilePath,
        FileInfo destinationFilePath)
      {
        this.pumpProgress();

        FileAttributes fileAttributes = (FileAttributes)sourceFilePath.Attributes;

        return (
          ((fileAttributes & FileAttributes.Hidden) == 0) &&
          ((fileAttributes & FileAttributes.System) == 0)
        );
      }

      #endregion
    }
  }
}
