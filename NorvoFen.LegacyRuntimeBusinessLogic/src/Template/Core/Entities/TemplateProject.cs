/*
 * Represents one template project whose settings live in an XML file on disk, and hands out
 * per-project template managers that are created on first access. Load resolves a file or folder
 * path to that XML file through makeValidTemplateXmlPath, resets the cached document and folder,
 * then builds TemplateProjectSettings from the "template/settings" node and writes it straight
 * back through Store when the settings ask for it. The instance registers with AppCacheManager
 * when constructed, so the XML document can be dropped and reread on demand; Close unregisters it,
 * and Reload registers it again before loading. The static TemplateSyncAccessLock is held while
 * the cached document is reset or saved.
 */
using System;
using System.Xml;
using Ralvenor.VoyagerLibrary.Common;
using ZetaLongPaths;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBase.Sys;
using NorvoFen.LegacyRuntimeBusinessLogic.TemplateWebbingConnection;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Core.Managers;
using NorvoFen.LegacyRuntimeBusinessLogic.Upgrading.Template.Core.FromV11;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;
using LogCentral = Ralvenor.VoyagerLibrary.Logging.LogCentral;
using NorvoFen.LegacyRuntimeBase.Caching;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Template.Core.Entities
{
    public class TemplateProject : IDisposable, IActivatableCache
    {
        /// <summary>
        /// Static, so one lock is shared by every TemplateProject instance rather than one per
        /// project.
        /// </summary>
        public static readonly object TemplateSyncAccessLock = new object();
        
        private readonly IRuntimeBusinessLogicHost _host;
        private readonly TemplateProjectsManager _templateProjectsManager;
        /// <summary>
        /// Holds the folder derived from XmlFilePath; clearInMemoryCache resets it so it follows a
        /// new path set by Load.
        /// </summary>
        private ZlpDirectoryInfo _cacheForProjectFolderPath;
        private GridTemplateManager _gridTemplateManager;
        private ItemTemplateManager _itemTemplateManager;
        private TagTemplateManager _tagTemplateManager;
        private TemplateFileManager _templateFileManager;
        /// <summary>
        /// Filled lazily by TemplateXmlDocument; setting it back to null makes the next access read
        /// the file again.
        /// </summary>
        private XmlDocument _templateXmlDocument;
        private TextTemplateManager _textTemplateManager;

        public TemplateProject(IRuntimeBusinessLogicHost host,
            TemplateProjectsManager templateProjectsManager)
        {
            _host = host;
            _templateProjectsManager = templateProjectsManager;
            
            // notify AppCacheManager that this component can be cleared
            AppCacheManager.SafeRegisterCache(host, this);
        }

        /// <summary>
        ///     Call this method to obtain the identifikation number of the project
        /// </summary>
        /// <value>The id.</value>
        public int ID
        {
            get
            {
                // Reading Settings is skipped while no settings file exists (after Close, or if
                // the file was removed), so the ID is 0 then.
                if (!IsLoaded)
                {
                    return 0;
                }

                return Settings.ID;
            }
        }

        /// <summary>
        ///     Returns true if there is a project is loaded
        /// </summary>
        /// <value></value>
        public bool IsLoaded
        {
            get
            {
                // Null until Load succeeds and again after Close.
                if (XmlFilePath == null)
                {
                    return false;
                }

                // if the file assoziated with the project (zptpl-file) does exist then return true
                // otherwise the file was deleted or changed by a third party application
                return ZlpIOHelper.FileExists(XmlFilePath);
            }
        }

        /// <summary>
        ///     Returns true if the project is not loaded
        /// </summary>
        /// <value>The is empty.</value>
        public bool IsEmpty
        {
            get { return !IsLoaded; }
        }

        /// <summary>
        /// Each manager is created on first access with the host and this project, and kept for the
        /// project's lifetime; doDispose disposes only those that were created.
        /// </summary>
        public TagTemplateManager TagTemplateManager
        {
            get
            {
                return _tagTemplateManager ??
                       (_tagTemplateManager = new TagTemplateManager(_host, this));
            }
        }

        public TemplateFileManager TemplateFileManager
        {
            get
            {
                if (_templateFileManager == null)
                {
                    _templateFileManager = new TemplateFileManager(_host, this);
                }

                return _templateFileManager;
            }
        }

        public TextTemplateManager TextTemplateManager
        {
            get
            {
                return _textTemplateManager ??
                       (_textTemplateManager = new TextTemplateManager(_host, this));
            }
        }

        public ItemTemplateManager ItemTemplateManager
        {
            get
            {
                return _itemTemplateManager ??
                       (_itemTemplateManager =
                           new ItemTemplateManager(_host, this));
            }
        }

        public GridTemplateManager GridTemplateManager
        {
            get
            {
                return _gridTemplateManager ??
                       (_gridTemplateManager =
                           new GridTemplateManager(_host, this));
            }
        }

        public TemplateProjectsManager TemplateProjectsManager
        {
            get { return _templateProjectsManager; }
        }

        public string XmlFilePath { get; private set; }

        internal XmlDocument TemplateXmlDocument
        {
            get
            {
                // The file is read once and then reused until Load or ClearCache resets the field;
                // Load and Store both reach the XML through this getter.
                if (_templateXmlDocument == null && XmlFilePath != null)
                {
                    _templateXmlDocument = XmlHelper.LoadXmlDocumentFromFile(XmlFilePath);
                }

                return _templateXmlDocument;
            }
        }

        public ZlpDirectoryInfo ProjectFolderPath
        {
            get
            {
                if (_cacheForProjectFolderPath == null)
                {
                    // For example, XmlFilePath C:\proj\site.zptpl gives C:\proj; a null folder
                    // path leaves the cache null, and the result is rebuilt only after
                    // clearInMemoryCache.
                    var folderPath =
                        ZlpPathHelper.GetDirectoryPathNameFromFilePath(XmlFilePath);
                    _cacheForProjectFolderPath = folderPath == null
                        ? null
                        : new ZlpDirectoryInfo(folderPath);
                }

                return _cacheForProjectFolderPath;
            }
        }

        public ZlpDirectoryInfo StockImagesFolderPath
        {
            get
            {
                // Needs a project path, because ProjectFolderPath.FullName is read; for C:\proj
                // this yields C:\proj\_media\stock-images, passed through CheckCreateFolder on
                // every access.
                var di =
                    new ZlpDirectoryInfo(
                        ZlpPathHelper.Combine(ProjectFolderPath.FullName,
                                              @"_media\stock-images"));
                return ProducerFileHelper.CheckCreateFolder(di);
            }
        }

        /// <summary>
        ///     Returns true if the loaded project is the widget project
        /// </summary>
        /// <value>
        ///     <c>true</c> if this instance is widgets template
        ///     project; otherwise, <c>false</c>.
        /// </value>
        public bool IsWidgetsTemplateProject
        {
            get
            {
                if (_templateProjectsManager == null || !IsLoaded)
                {
                    return false;
                }

                // Compare returning 0 means the host's widgets folder and the settings' base
                // folder are the same path; the IsLoaded check above ensures Settings was set by
                // Load.
                var projectPath = new ZlpFileOrDirectoryInfo(_host.WidgetsFolder);

                return projectPath.Compare(Settings.BaseFolder) == 0;
            }
        }

        public TemplateProjectSettings Settings { get; private set; }

        #region IActivatableCache Members

        /// <summary>
        ///     Clears the cached template XML document.
        /// </summary>
        void IActivatableCache.ClearCache()
        {
            // Only the XML document is dropped, so the next TemplateXmlDocument access rereads the
            // file and any edits not saved through Store are discarded.
            lock (TemplateSyncAccessLock)
            {
                if (IsLoaded)
                {
                    // clear XML document
                    _templateXmlDocument = null;
                }
            }
        }

        bool IActivatableCache.IsCacheActive
        {
            // The cache always reports itself as active, and assignments are ignored.
            get { return true; }
            set { }
        }

        #endregion

        #region IDisposable Members

        void IDisposable.Dispose()
        {
            // Both the explicit Dispose and the finalizer go through doDispose.
            doDispose();
            GC.SuppressFinalize(this); // just make sure that we will not call a destructor
        }

        ~TemplateProject()
        {
            // Finalizer path; the template managers are disposed here as well.
            doDispose();
        }

        private void doDispose()
        {
            // The project managers object is passed in from outside and is not disposed here.
            AppCacheManager.SafeUnregisterCache(_host, this);
            // CheckDispose skips managers whose lazy property was never read.
            CheckDispose(_templateFileManager);
            CheckDispose(_tagTemplateManager);
            CheckDispose(_textTemplateManager);
            CheckDispose(_itemTemplateManager);
            CheckDispose(_gridTemplateManager);
        }

        private static void CheckDispose(IDisposable disposable)
        {
            if (disposable != null)
            {
                disposable.Dispose();
            }
        }

        #endregion

        public void Load(ZlpFileOrDirectoryInfo path)
        {
            LogCentral.Current.LogInfo(
                string.Format("Loading template project from path '{0}'...", path.FullName));

            // The incoming path may be the settings file or a project folder; the helper turns it
            // into a file path.
            var templateXmlPath = makeValidTemplateXmlPath(path);

            LogCentral.Current.LogInfo(string.Format(
                "Proposed template file path is '{0}'. (Does exist?: {1})",
                templateXmlPath, ZlpIOHelper.FileExists(templateXmlPath)));

            // When the file is missing, the exception is thrown before XmlFilePath changes, so a
            // previously loaded project keeps its path.
            if (ZlpIOHelper.FileExists(templateXmlPath))
            {
                LogCentral.Current.LogInfo(string.Format(
                    "Proposed template data container is XML, because found it here: '{0}'",
                    templateXmlPath));

                XmlFilePath = templateXmlPath;
                lock (TemplateSyncAccessLock)
                {
                    // Resetting the document here makes the next TemplateXmlDocument access read
                    // the newly chosen file rather than one cached for an earlier path.
                    _templateXmlDocument = null;
                    clearInMemoryCache();
                }

                var writeTime = ZlpIOHelper.GetFileLastWriteTime(XmlFilePath);
            }
            else
            {
                LogCentral.Current.LogInfo("Template file path not found.");
                throw new System.IO.FileNotFoundException(
                    string.Format(Properties.Resources.TemplateProject_Load_NotFound,
                                  templateXmlPath), templateXmlPath);
            }

            // Must follow the assignment of XmlFilePath, because the settings constructor copies
            // ProjectFolderPath and XmlFilePath.
            Settings = new TemplateProjectSettings(this);
            Settings.LoadFromXml(TemplateXmlDocument.SelectSingleNode("template/settings"));
            // True when the stored ID differs from the value derived from the base folder; Store
            // then writes the recomputed ID to disk at once.
            if (Settings.CheckNeedStore())
            {
                Store();
            }

            LogCentral.Current.LogInfo(
                string.Format("Loaded template project from path '{0}'.", path.FullName));
        }

        /// <summary>
        ///     Close the currently opened template project.
        /// </summary>
        public void Close()
        {
            // The path is captured only so both log lines can name it after the property is
            // cleared.
            var path = XmlFilePath;
            LogCentral.Current.LogInfo(string.Format("Closing template project '{0}'...", path));
            // Clearing the path makes IsLoaded false and ID 0.
            XmlFilePath = null;
            Settings = null;
            // After this, AppCacheManager no longer calls ClearCache on this instance; Reload
            // registers it again.
            AppCacheManager.SafeUnregisterCache(_host, this);
            LogCentral.Current.LogInfo(string.Format("Closed template project '{0}'.", path));

            clearInMemoryCache();
        }

        /// <summary>
        ///     Stores the currently open template project explicitly to an XML file.
        /// </summary>
        public void Store()
        {
            // Requires a loaded project, since Settings is null otherwise; the settings node is
            // rebuilt, the whole document is saved, and the folder cache is reset.
            Settings.StoreToXml(TemplateXmlDocument);
            saveXml();
            clearInMemoryCache();
        }

        /// <summary>
        ///     Closes and loads the currently opened template project again.
        /// </summary>
        public void Reload()
        {
            // Does nothing when no project is loaded.
            if (IsLoaded)
            {
                var path = XmlFilePath;
                Close();
                // Close unregistered the cache, so it is registered again before loading the same
                // path.
                AppCacheManager.SafeRegisterCache(_host, this);
                Load(new ZlpFileOrDirectoryInfo(path));
            }
        }

        /// <summary>
        ///     Gets the area info list of a WebPage
        /// </summary>
        /// <param name="page"></param>
        /// <returns></returns>
        public WebPageAreaInfoCollection GetAreaInfos(WebPage page)
        {
            // The page's template file path comes from TemplateHelper, and the area infos are read
            // from that file by TemplateFileManager.
            var fileName = TemplateHelper.GetPageTemplateFilePath(page, this);
            return TemplateFileManager.GetAreaInfosFromTemplateFile(fileName);
        }

        private static string makeValidTemplateXmlPath(ZlpFileOrDirectoryInfo path)
        {
            // Explicit .zptpl or .xml paths are used as given when the file exists; otherwise the
            // configuration file found in that file's folder is used, for example a missing
            // C:\proj\old.xml resolves to C:\proj plus whatever name GetFixConfigurationFileName
            // finds there.
            if (path.File.Extension.ToLowerInvariant() == ".zptpl" ||
                path.File.Extension.ToLowerInvariant() == ".xml")
            {
                return path.File.Exists
                    ? path.File.FullName
                    : ZlpPathHelper.Combine(path.File.Directory.FullName,
                                            TemplateProjectSettings.
                                                GetFixConfigurationFileName(
                                                    path.File.Directory));
            }

            // else:

            if (TemplateXmlRenamerHelper.IsLegacyTemplateXmlFile(path.EffectiveDirectory))
            {
                // Runs before the lookup below, so that lookup searches the folder after the
                // renamer has processed it.
                var renamer =
                    new TemplateXmlRenamer(path.EffectiveDirectory);
                renamer.Convert(null);
            }

            // A configuration file found in the effective folder wins over the path given.
            if (path.Combine(TemplateProjectSettings.GetFixConfigurationFileName(
                path.EffectiveDirectory)).File.Exists)
            {
                return path.Combine(
                    TemplateProjectSettings.GetFixConfigurationFileName(
                        path.EffectiveDirectory)).File.FullName;
            }

            // A .zptpl path is returned unchanged even when the file does not exist, so Load
            // reports it as not found.
            if (path.File.FullName.EndsWith(".zptpl",
                                            StringComparison.InvariantCultureIgnoreCase))
            {
                return path.File.FullName;
            }

            // LookupType decides whether the path is a folder, which selects the base folder for
            // the configuration file name.
            path.LookupType();
            return path.IsDirectory
                ? ZlpPathHelper.Combine(path.FullName,
                                        TemplateProjectSettings.
                                            GetFixConfigurationFileName(
                                                path.EffectiveDirectory))
                : ZlpPathHelper.Combine(path.File.DirectoryName,
                                        TemplateProjectSettings.
                                            GetFixConfigurationFileName(
                                                path.EffectiveDirectory));
        }

        private void saveXml()
        {
            LogCentral.Current.LogInfo(
                string.Format(
                    "Saving template XML file to '{0}'. Stack trace is {1}.",
                    XmlFilePath, Environment.StackTrace));

            // Saving holds the same lock that resetting the document uses.
            lock (TemplateSyncAccessLock)
            {
                XmlHelper.SaveXmlDocumentToFile
                (TemplateXmlDocument, XmlFilePath);
            }
        }

        private void clearInMemoryCache()
        {
            // Only the folder cache is reset; the XML document is handled separately by Load and
            // ClearCache.
            _cacheForProjectFolderPath = null;
        }
    }
}
