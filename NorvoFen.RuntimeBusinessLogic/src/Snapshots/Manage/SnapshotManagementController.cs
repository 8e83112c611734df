/*
 * Reads snapshots back from the project's snapshots folder. GetAllSnapshots and GetModel both go
 * through coreGetOneModel, which accepts a folder only when it holds snapshot.json and a
 * *.zpsnapshot.zip archive. It parses the JSON into the raw settings models and builds a
 * SnapshotModel with its preview image loaded. HasSnapshots looks only for subfolders, and
 * DeleteSnapshot hands a snapshot folder to SafeDelete.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using NorvoFen.RuntimeBase.Images;
using NorvoFen.RuntimeBase.Sys.Json;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.BaseImaging;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Snapshots.Manage
{
    /// <summary>
    /// Shape of snapshot.json, written by SnapshotCreationController and read back by
    /// coreGetOneModel.
    /// </summary>
    internal sealed class RawSnapshotSettingsRootModel
    {
        public RawSnapshotSettingsSettingsModel Settings { get; set; }
    }

    internal sealed class RawSnapshotSettingsSettingsModel
    {
        [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.VersionConverter))]
        public Version Version { get; set; }

        public DateTime TakenAt { get; set; }

        public string Description { get; set; }
    }

    public sealed class SnapshotManagementController
    {
        private readonly WebProject project;

        public SnapshotManagementController(WebProject project)
        {
            this.project = project;
        }

        public bool HasSnapshots()
        {
            var snapshotBaseFolder = SnapshotHelpers.GetSnapshotsBaseFolderPath(this.project);

            // Any subfolder counts, even one coreGetOneModel would reject, so this can be true
            // while GetAllSnapshots returns an empty array.
            return snapshotBaseFolder.Exists && snapshotBaseFolder.SafeGetDirectories().Any();
        }

        public SnapshotModel[] GetAllSnapshots()
        {
            var snapshotModels = new List<SnapshotModel>();
            var snapshotBaseFolder = SnapshotHelpers.GetSnapshotsBaseFolderPath(this.project);

            if (snapshotBaseFolder.Exists)
            {
                // Folders missing snapshot.json or an archive come back null and are dropped. A
                // snapshot whose JSON gives no settings has TakenAt DateTime.MinValue and so ends
                // up last in the sort below.
                foreach (var snapshotFolder in snapshotBaseFolder.SafeGetDirectories())
                {
                    var oneModel = coreGetOneModel(snapshotFolder);

                    if (oneModel != null)
                    {
                        snapshotModels.Add(oneModel);
                    }
                }
            }

            // Neuere nach vorne der liste
            return snapshotModels.OrderByDescending(m => m.TakenAt).ToArray();
        }

        public SnapshotModel GetModel(DirectoryInfo folder)
        {
            return coreGetOneModel(folder);
        }

        private SnapshotModel coreGetOneModel(DirectoryInfo folder)
        {
            var settingsFilePath = folder.CombineFile("snapshot.json");
            if (!settingsFilePath.Exists)
            {
                return null;
            }

            // The pattern matches PreviewFileName from SnapshotCreationController, and the first
            // match is used.
            var previewFilePath = folder.SafeGetFiles("preview.*").FirstOrDefault();

            if (previewFilePath == null)
            {
                var defaultPreviewFilePath = this.project.Context.GlobalFolderEnvironment.FolderStorageManager.PackagingFolder
                        .CombineDirectory("Misc").CombineFile("snapshot-default-preview.png");
                // When the packaged default is missing as well, PreviewFile stays null.
                previewFilePath = defaultPreviewFilePath != null && defaultPreviewFilePath.Exists ? defaultPreviewFilePath : null;
            }

            var snapshotBackupArchive = folder.SafeGetFiles("*.zpsnapshot.zip").FirstOrDefault();
            if (snapshotBackupArchive == null || !snapshotBackupArchive.Exists)
            {
                return null;
            }

            var allText = settingsFilePath.CheckExists().ReadAllText(Encoding.UTF8);
            var rootModel = JsonReadProtector.Protect(
                settingsFilePath,
                allText,
                () => Newtonsoft.Json.JsonConvert.DeserializeObject<RawSnapshotSettingsRootModel>(allText));

            // TakenAt falls back to DateTime.MinValue and Description to null when the JSON yields
            // no root or settings object. The ID hashes the lowercased archive path, so paths
            // differing only in letter case share an ID.
            var model = new SnapshotModel
                        {
                            ID = Math.Abs(snapshotBackupArchive.FullName.ToLowerInvariant().GetHashCode()),
                            BackupFile = snapshotBackupArchive,
                            TakenAt = rootModel?.Settings?.TakenAt ?? DateTime.MinValue,
                            Description = rootModel?.Settings?.Description,
                            PreviewFile = previewFilePath,
                            Folder = folder,
                            Preview = previewFilePath.SafeExists()
                                          ? new MemoryStreamBitmapImageHolder(new ZetaImagingLoaderSaver().LoadImage(previewFilePath, false))
                                          : null
                        };
            return model;
        }

        public void DeleteSnapshot(DirectoryInfo snapshotFolderPath)
        {
            snapshotFolderPath.SafeDelete();
        }
    }
}
