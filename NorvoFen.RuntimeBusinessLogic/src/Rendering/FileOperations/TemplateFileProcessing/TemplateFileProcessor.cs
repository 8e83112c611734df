/*
 * Runs template dispatch over asset files and compiles LESS files to CSS. Processable files are
 * picked by folder name and by an extension list read from a global project attribute and kept in
 * the memory cache. Process renders dispatchable code through a RenderingDispatcher bound to a
 * global page whose root folder is set to the destination's folder. ProcessLessCssFile runs
 * Process on the LESS source, compiles it with dotless using MyLessImporter, which passes each
 * imported file through Process too, and records the time taken.
 */
using dotless.Core;
using dotless.Core.Loggers;
using dotless.Core.Parser;
using NorvoFen.RuntimeBusinessLogic.Common;
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic;
using NorvoFen.RuntimeBusinessLogic.Properties;
using NorvoFen.RuntimeBase.Caching;
using NorvoFen.RuntimeBase.Collections;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Ralvenor.VoyagerLibrary.Common.InMemoryCaching;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.FileOperations.TemplateFileProcessing
{
    internal sealed class TemplateFileProcessor
    {
        private readonly string _key;
        private readonly IRenderingCentral _central;

        public TemplateFileProcessor(IRenderingCentral central)
        {
            this._central = central;
            // Built from fixed arguments, not from any instance data.
            this._key = MemCacheHelper.MakeKey(nameof(TemplateFileProcessor), "cacheForProcessableExtensions");
        }

        /// <summary>
        /// Null when the central object does not implement IRenderingTelemetrySource.
        /// </summary>
        private RenderingDispatcherStatistics statistics => (this._central as IRenderingTelemetrySource)?.RenderingStatistics;

        private List<string> cacheForProcessableExtensions
        {
            get
            {
                MemCacheManager memCacheManager = this._central.RenderEngineContext.CachingEnvironment?.MemCacheManager;
                // A missing entry, or one that is not a List<string>, triggers a rebuild; without
                // a cache manager the list is rebuilt on every read.
                if (!(memCacheManager?.GetData(_key, null) is List<string> extensions))
                {
                    string globalAttribute = this._central.RenderEngineContext.WebProject.AttributeManager.GetGlobalAttribute("processable-template-file-extensions", "");
                    extensions = new List<string>();
                    // With no attribute the defaults .css, .html and .less apply; otherwise it is
                    // split on ',' or ';' and trimmed, e.g. ".css; .less" gives ".css" and
                    // ".less". Entries need the leading dot, since they are compared with
                    // FileInfo.Extension.
                    if (string.IsNullOrEmpty(globalAttribute))
                    {
                        extensions.Add(".css");
                        extensions.Add(".html");
                        extensions.Add(".less");
                    }
                    else
                        extensions.AddRange(globalAttribute.Split(',', ';').Select(s => s.Trim()));

                    memCacheManager?.SetData(this._key, extensions);
                }

                return extensions;
            }
        }

        /// <summary>
        /// Both checks are case-sensitive: the folder path must contain "assets" anywhere, and the
        /// extension must equal a list entry, so ".CSS" does not match ".css".
        /// </summary>
        public bool IsProcessableJob(FileInfo destinationFilePath) => destinationFilePath?.DirectoryName != null && destinationFilePath.DirectoryName.Contains("assets") && this.cacheForProcessableExtensions.Contains(destinationFilePath.Extension);

        public string Process(string textToProcess, FileInfo sourceFilePath, FileInfo destinationFilePath, OutputFlavor outputFlavor)
        {
            if (!RenderingDispatcherHelper.DoesContainDispatchableCode(textToProcess))
                return textToProcess;
            WebPage dummyPage = createDummyPage(destinationFilePath);
            return doDispatch(textToProcess, sourceFilePath.FullName, dummyPage, outputFlavor);
        }

        private WebPage createDummyPage(FileInfo destinationFilePath)
        {
            WebProject webProject = this._central.RenderEngineContext.WebProject;
            // Prefers the first active global page of the first active project folder, then any
            // page regardless of active state, and throws if there is none.
            var page = webProject.PageManager.GetFirstGlobalPage(webProject.PageManager.GetFirstProjectFolder(PageActiveMode.Active, PageVisibleMode.All), PageActiveMode.Active, PageVisibleMode.All);
            if (page == null)
            {
                page = webProject.PageManager.GetFirstGlobalPage(webProject.PageManager.GetFirstProjectFolder(PageActiveMode.All, PageVisibleMode.All), PageActiveMode.All, PageVisibleMode.All);
                if (page == null)
                    throw new ZpRuntimeBusinessLogicException(string.Format(Resources.NoDummyPage, destinationFilePath));
            }

            // The destination's folder is made relative to the output base folder when the
            // destination lies under it (case-insensitive prefix test), else to the preview base
            // folder, then converted to forward slashes.
            string relativePath = ZspPathHelper.GetRelativePath(destinationFilePath.FullName.StartsWithNoCase(webProject.SettingsOutput.GetOutputBaseFolder().FullName) ? webProject.SettingsOutput.GetOutputBaseFolder().FullName : webProject.SettingsOutput.GetPreviewBaseFolder().FullName, destinationFilePath.DirectoryName);
            relativePath = ZspPathHelper.SetBackSlashBegin(relativePath, true);
            relativePath = ZspPathHelper.ConvertBackSlashsToForwardSlashs(relativePath);
            // These assignments change the page object returned by the page manager, giving it the
            // destination folder as root and turning off caching of its items.
            page.FolderName = null;
            page.RootFolderName = relativePath;
            page.DontCachePageItems = true;
            return page;
        }

        private string doDispatch(string textToProcess, string sourceFilePath, WebPage page, OutputFlavor outputFlavor)
        {
            if (!RenderingDispatcherHelper.DoesContainDispatchableCode(textToProcess))
                return textToProcess;
            // Without central statistics a new, unshared statistics object is used, so timings
            // from such runs are not kept.
            RenderingContext ctx = new RenderingContext()
                                   {
                                       Page = page,
                                       FilePath = sourceFilePath,
                                       CurrentlyRenderedOutputFlavor = outputFlavor,
                                       Shared =
                                       {
                                           RenderingCentral = this._central,
                                           Statistics = this.statistics ?? new RenderingDispatcherStatistics()
                                       }
                                   };
            RenderingDispatcher dispatcher = new RenderingDispatcher(ctx);
            try
            {
                return dispatcher.Process(textToProcess);
            }
            finally
            {
                // The context is cleaned up whether Process returns or throws.
                ctx.Cleanup();
            }
        }

        /// <summary>
        /// Case-sensitive: "site.LESS" is not a LESS job, and a null file gives false.
        /// </summary>
        public static bool IsLessCssJob(FileInfo filePath) => filePath?.Extension.EndsWith(".less") == true;

        public string ProcessLessCssFile(FileInfo sourceFilePath, FileInfo destinationFilePath, OutputFlavor outputFlavor, bool writeDestinationFile = true)
        {
            var stopwatch = System.Diagnostics.Stopwatch.StartNew();
            try
            {
                // The LESS source is dispatched as a template before compiling, so template code
                // can emit LESS text.
                var less = sourceFilePath.ReadAllText(Encoding.UTF8);
                less = this.Process(less, sourceFilePath, destinationFilePath, outputFlavor);
                var logger = new MyLessLogger(this._central);
                var parser = new Parser()
                             {
                                 Debug = outputFlavor == OutputFlavor.Preview,
                                 Importer = new MyLessImporter(this._central, sourceFilePath, outputFlavor, this.Process)
                             };
                var lessEngine = new LessEngine(parser)
                                 {
                                     Debug = outputFlavor == OutputFlavor.Preview,
                                     Logger = logger
                                 };
                var css = lessEngine.TransformToCss(less, sourceFilePath.FullName);
                // A failure with collected entries throws the logger's LessException tagged with
                // the source path; a failure without entries throws a generic error. Warnings from
                // a successful run are dropped.
                if (!lessEngine.LastTransformationSuccessful)
                {
                    if (logger.Exception == null)
                        throw new ZpRuntimeBusinessLogicException(string.Format(Resources.ErrorProcessingLess, sourceFilePath));
                    logger.Exception.SourceFilePath = sourceFilePath.FullName;
                    throw logger.Exception;
                }

                // With false the CSS is only returned; otherwise the destination folder is created
                // if needed and the file written as UTF-8.
                if (writeDestinationFile)
                {
                    destinationFilePath.Directory.CheckCreate();
                    destinationFilePath.WriteAllText(css, Encoding.UTF8);
                }
                return css;
            }
            finally
            {
                stopwatch.Stop();
                // Runs in finally, so failed compilations are timed too, under a key per flavor
                // such as "Template-Datei/Preview/LESS".
                this.statistics?.RecordPageTiming($"Template-Datei/{outputFlavor}/LESS", stopwatch.Elapsed);
            }
        }
    }
}
