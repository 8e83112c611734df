/*
 * Holds the inputs that SnapshotCreationController reads when it creates a snapshot: some go to
 * the backup controller and its zip writer, some go to the page image generator, and Description
 * goes into snapshot.json.
 */
using System.Drawing;
using System.IO;
using Ralvenor.VoyagerLibrary.Common.IO;
using NorvoFen.RuntimeBase.Caching;
using NorvoFen.RuntimeBusinessLogic.BackupAndRestore.Backup;
using NorvoFen.RuntimeBusinessLogic.FolderStorages;
using NorvoFen.RuntimeBusinessLogic.Layouts.Templates.Locator;
using NorvoFen.RuntimeBusinessLogic.Publishing.Testing;
using NorvoFen.RuntimeBusinessLogic.Webbing.ImageGeneration;
using NorvoFen.RuntimeBusinessLogic.Rendering.Engine;

namespace NorvoFen.RuntimeBusinessLogic.Snapshots.Create
{
    /// <summary>
    /// Inputs for creating a snapshot. NoScreenshotAvailableImage is written whenever no screenshot
    /// can be produced.
    /// </summary>
    public sealed class SnapshotCreationInformation
    {
        /// <summary>
        /// Written as Description into snapshot.json, and the snapshot list reads it back from
        /// there.
        /// </summary>
        public string Description { get; set; }
        /// <summary>
        /// Used both as the backup's progress and as the screenshot generator's cancelable.
        /// </summary>
        public Cancelable Cancelable { get; set; }

        /// <summary>
        /// When false, screenshot failures abort the whole snapshot.
        /// </summary>
        public bool IgnoreScreenshotCreationErrors { get; set; }
        public Image NoScreenshotAvailableImage { get; set; }
        /// <summary>
        /// Passed to the page image generator that takes the screenshot, together with the engine
        /// and WebView2 folders, the rendering context and the logging infos.
        /// </summary>
        public IImageGenerationImplementation ImageGenerationImplementation { get; set; }
        /// <summary>
        /// Handed to the zip backup target writer.
        /// </summary>
        public IGlobalFolderEnvironment GlobalFolderEnvironment { get; set; }
        /// <summary>
        /// Passed to the core backup controller together with the caching and backup environments.
        /// </summary>
        public LayoutAndVariantLocatorBase LayoutAndVariantLocator { get; set; }
        public IPhpCheckEnvironment PhpCheckEnvironment { get; set; }
        public ICachingEnvironment CachingEnvironment { get; set; }
        public IBackupEnvironment BackupEnvironment { get; set; }
        /// <summary>
        /// Multiplies the 1280x960 capture size.
        /// </summary>
        public float DpiScaleFactor { get; set; }
        public DirectoryInfo ScreenshotEngineExeFolderPath { get; set; }
        public string WebView2RuntimeFolderPath { get; set; }
        public RenderEngineContext RenderingContext { get; set; }
        public LoggingInfos LoggingInfos { get; set; }
    }
}
