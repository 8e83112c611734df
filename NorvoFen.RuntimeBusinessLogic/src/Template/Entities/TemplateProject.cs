/*
 * Loads a template project from a template.xml file, or from a folder holding one, and keeps the
 * parsed XmlDocument and its settings in memory until Store writes them back. Load resolves the
 * path and converts an older database-based project to XML when no template.xml exists. It then
 * parses the document and reads the settings, storing at once if the settings ask for it. The
 * template managers for each kind of template are created on first access and disposed with the
 * project. The document is loaded from disk and saved to disk only while holding the shared static
 * lock, and Reload is Close followed by Load on the same path.
 */
using System;
using System.IO;
using System.Xml;
using NorvoFen.RuntimeBase.Caching;
using Ralvenor.EnterpriseLibrary.Logging;
using System.Runtime.CompilerServices;
using NorvoFen.RuntimeBusinessLogic.Webbing.Templates;
using Ralvenor.EnterpriseLibrary;
using NorvoFen.RuntimeBase.AppHost;
using Ralvenor.EnterpriseLibrary.Common;
using Ralvenor.VoyagerLibrary.Data.Caching;
using NorvoFen.RuntimeBusinessLogic.Template.Managers;
using NorvoFen.RuntimeBusinessLogic.Database;
using NorvoFen.RuntimeBusinessLogic.Webbing.Helpers;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Properties;
using Ralvenor.EnterpriseLibrary.Common.IO;
using NorvoFen.RuntimeBusinessLogic.Template.Upgrading;

namespace NorvoFen.RuntimeBusinessLogic.Template.Entities
{
    public class TemplateProject : IDisposable, IActivatableCache
    {
        /// <summary>
        /// Static, so loads and saves of every template project in the process wait on one another,
        /// not just those of a single instance.
        /// </summary>
        public static readonly object TemplateSyncAccessLock = new object();
        private readonly TemplateProjectsManager _templateProjectsManager;

        /// <summary>
        /// The owning manager supplies the web project host used for cache unregistration and for
        /// the smart-object and primary-project checks.
        /// </summary>
        public TemplateProject(TemplateProjectsManager templateProjectsManager)
        {
            _templateProjectsManager = templateProjectsManager;
            if (_textTemplateManager != null)
            {
                templateProjectsManager.WebProject.Host.AppCacheManager.RegisterCache(this);
            }
        }
        ~TemplateProject()
        {
            // The finalizer also disposes the managers, which are separate objects at this point.
            doDispose();
        }
        public void Dispose()
        {
            // Suppressing finalization after the explicit dispose keeps the finalizer from running
            // doDispose a second time.
            doDispose();
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Unregisters from the host's cache manager, then disposes each template manager that was
        /// created; managers never accessed are still null and are skipped.
        /// </summary>
        private void doDispose()
        {
            if (_templateProjectsManager != null)
            {
                RuntimeBaseHost.SafeUnregisterCache(_templateProjectsManager.WebProject.Host, this);
            }

            if (_templateFileManager != null)
            {
                _templateFileManager.Dispose();
            }

            if (_tagTemplateManager != null)
            {
                _tagTemplateManager.Dispose();
            }

            if (_textTemplateManager != null)
            {
                _textTemplateManager.Dispose();
            }

            if (_itemTemplateManager != null)
            {
                _itemTemplateManager.Dispose();
            }

            if (_gridTemplateManager != null)
            {
                _gridTemplateManager.Dispose();
            }
        }

        private TemplateFileManager _templateFileManager;
        private TagTemplateManager _tagTemplateManager;
        private TextTemplateManager _textTemplateManager;
        private ItemTemplateManager _itemTemplateManager;
        private GridTemplateManager _gridTemplateManager;
        /// <summary>
        /// Directory derived from XmlFilePath, computed on first use and reset by
        /// clearInMemoryCache after Store and Close.
        /// </summary>
        private DirectoryInfo _cacheForProjectFolderPath;

        /// <summary>
        /// Sets XmlFilePath, TemplateXmlDocument and Settings on success; if template.xml cannot be
        /// found or produced, it throws FileNotFoundException carrying the proposed path.
        /// </summary>
        public void Load(FileOrDirectoryInfo path)
        {
            LogCentral.Current.LogInfo(string.Format("Loading template project from path '{0}'...", path.FullName));

            string templateXmlFilePath = makeValidTemplateXmlPath(path);

            LogCentral.Current.LogInfo(string.Format("Proposed template.xml path is '{0}'. (Does exist?: {1})",
                templateXmlFilePath, File.Exists(templateXmlFilePath)));

            // Conversion is tried only when the XML is missing; the existence test is then
            // repeated because the converter may have just written the file.
            if (!File.Exists(templateXmlFilePath))
            {
                checkUpgradeTemplateProjectFromMdbToXml(templateXmlFilePath);
            }

            if (File.Exists(templateXmlFilePath))
            {
                LogCentral.Current.LogInfo(string.Format("Proposed template data container is XML, because found it here: '{0}'", templateXmlFilePath));
                XmlFilePath = templateXmlFilePath;
                lock (TemplateSyncAccessLock)
                {
                    TemplateXmlDocument = XmlHelper.LoadXmlDocumentFromFile(XmlFilePath);
                }
                File.GetLastWriteTime(XmlFilePath);
            }
            else
            {
                LogCentral.Current.LogInfo(string.Format("Template.xml not found."));

                throw new FileNotFoundException(string.Format(Resources.TemplateProject_Load_The_file__template_xml__could_not_be_found_under_the_proposed_path___0___,
                    templateXmlFilePath), templateXmlFilePath);
            }

            // Settings are built only after the document is parsed, because they read the
            // template/settings node from it.
            Settings = new TemplateProjectSettings(this);
            Settings.LoadFromXml(TemplateXmlDocument.SelectSingleNode("template/settings"));

            // If the settings report that they need storing, the project is saved right away,
            // which also writes the settings back into the XML file.
            if (Settings.CheckNeedStore())
            {
                Store();
            }

            LogCentral.Current.LogInfo(string.Format("Loaded template project from path '{0}'.", path.FullName));
        }

        /// <summary>
        /// The converter works on the folder of the proposed template.xml. Convert runs only when
        /// CheckThrowConversionPossible returns true, and the using block disposes the converter
        /// either way.
        /// </summary>
        private static void checkUpgradeTemplateProjectFromMdbToXml(string templateXmlFilePath)
        {
            string dir = Path.GetDirectoryName(templateXmlFilePath);
            using (var converter = new TemplateMdb2XmlConverter(new DirectoryInfo(dir)))
            {
                if (converter.CheckThrowConversionPossible())
                {
                    converter.Convert();
                }
            }
        }

        public void Close()
        {
            // Captured first because XmlFilePath is cleared before the closing log line is
            // written.
            string xmlFile = XmlFilePath;

            LogCentral.Current.LogInfo(string.Format("Closing template project '{0}'...", xmlFile));

            // Clearing the path makes IsLoaded false. The parsed document and any created managers
            // are left in place, and ID needs Settings again, so a new Load must come first.
            XmlFilePath = null;
            Settings = null;

            if (_textTemplateManager != null)
            {
                RuntimeBaseHost.SafeUnregisterCache(_templateProjectsManager.WebProject.Host, this);
            }

            LogCentral.Current.LogInfo(string.Format("Closed template project '{0}'.", xmlFile));

            clearInMemoryCache();
        }

        /// <summary>
        /// Order matters: the settings are written into the in-memory document before it is saved,
        /// and the cached folder is dropped afterwards. This requires a prior Load, since Settings
        /// and XmlFilePath must be set.
        /// </summary>
        public void Store()
        {
            Settings.StoreToXml(TemplateXmlDocument);

            saveXml();

            clearInMemoryCache();
        }

        private void saveXml()
        {
            // Each save logs the full current stack trace along with the target path.
            LogCentral.Current.LogInfo(string.Format("Saving layout XML file to '{0}'. Stack trace is {1}.",
                XmlFilePath, Environment.StackTrace));

            lock (TemplateSyncAccessLock)
            {
                XmlHelper.SaveXmlDocumentToFile(TemplateXmlDocument, XmlFilePath);
            }
        }

        /// <summary>
        /// Finds the page's template file through the projects manager, then parses its areas with
        /// TemplateFileManager, which is created on first use here.
        /// </summary>
        public WebPageAreaInfoCollection GetAreaInfos(WebPage page)
        {
            FileInfo templateFile = TemplateProjectsManager.GetPageTemplateFilePath(page, this);

            return TemplateFileManager.GetAreaInfosFromTemplateFile(templateFile);
        }

        public int ID
        {
            get { return Settings.ID; }
        }

        public bool IsLoaded
        {
            // Needs both a path and the file on disk, so deleting template.xml makes the project
            // report empty even though its document is still in memory.
            get { return XmlFilePath != null && File.Exists(XmlFilePath); }
        }

        public bool IsEmpty
        {
            get { return !IsLoaded; }
        }

        /// <summary>
        /// Each manager is created on first access with this project as its owner, and it is kept
        /// until disposal.
        /// </summary>
        public TagTemplateManager TagTemplateManager
        {
            get
            {
                if (_tagTemplateManager == null)
                    _tagTemplateManager = new TagTemplateManager(this);

                return _tagTemplateManager;
            }
        }

        public TemplateFileManager TemplateFileManager
        {
            get
            {
                if (_templateFileManager == null)
                    _templateFileManager = new TemplateFileManager(this);

                return _templateFileManager;
            }
        }

        public TextTemplateManager TextTemplateManager
        {
            get
            {
                if (_textTemplateManager == null)
                    _textTemplateManager = new TextTemplateManager(this);

                return _textTemplateManager;
            }
        }

        public ItemTemplateManager ItemTemplateManager
        {
            get
            {
                if (_itemTemplateManager == null)
                    _itemTemplateManager = new ItemTemplateManager(this);

                return _itemTemplateManager;
            }
        }

        public GridTemplateManager GridTemplateManager
        {
            get
            {
                if (_gridTemplateManager == null)
                    _gridTemplateManager = new GridTemplateManager(this);

                return _gridTemplateManager;
            }
        }

        public TemplateProjectsManager TemplateProjectsManager
        {
            get { return _templateProjectsManager; }
        }

        public string XmlFilePath { get; private set; }

        internal XmlDocument TemplateXmlDocument { get; private set; }

        /// <summary>
        /// Returns null when XmlFilePath is null or has no directory part, because GetDirectoryName
        /// returns null in those cases.
        /// </summary>
        public DirectoryInfo ProjectFolderPath
        {
            get
            {
                if (_cacheForProjectFolderPath == null)
                {
                    string p = Path.GetDirectoryName(XmlFilePath);
                    _cacheForProjectFolderPath = p == null ? null : new DirectoryInfo(p);
                }

                return _cacheForProjectFolderPath;
            }
        }

        public bool IsSmartObjectTemplateProject
        {
            // True only when the settings' BaseFolder compares equal to the host's active objects
            // folder; without a projects manager it is false.
            get
            {
                if (_templateProjectsManager == null)
                    return false;

                var activeObjectsFolder = new FileOrDirectoryInfo(_templateProjectsManager.WebProject.Host.ActiveObjectsFolder);
                return activeObjectsFolder.Compare(Settings.BaseFolder) == 0;
            }
        }

        public bool IsPrimaryTemplateProject
        {
            // Resolves the web project's primary template link and compares project IDs; a missing
            // or empty primary project gives false.
            get
            {
                var webProject = TemplateProjectsManager.WebProject;
                TemplateProject primaryProject = webProject.Settings.PrimaryTemplateLink.GetTemplateProject();
                return primaryProject != null && !primaryProject.IsEmpty && primaryProject.ID == ID;
            }
        }

        public TemplateProjectSettings Settings { get; private set; }

        // We accepts a dir or a template.xml.
        private static string makeValidTemplateXmlPath(FileOrDirectoryInfo path)
        {
            // The checks run in order. Any .xml file path is used as given. Otherwise an existing
            // template.xml under the path is used, then a path already ending in template.xml.
            // Otherwise template.xml is appended to a directory, or to the file's own folder. For
            // example, a folder "proj" without that file yields "proj\template.xml".
            if (path.File.Extension.ToLowerInvariant() == ".xml")
                return path.File.FullName;
            else if (path.Combine("template.xml").File.Exists)
                return path.Combine("template.xml").File.FullName;
            else if (path.File.FullName.EndsWith("template.xml", System.StringComparison.InvariantCultureIgnoreCase))
                return path.File.FullName;
            else if (path.IsDirectory)
                return PathHelper.Combine(path.FullName, "template.xml");
            else
                return PathHelper.Combine(path.File.DirectoryName, "template.xml");
        }

        private void clearInMemoryCache()
        {
            _cacheForProjectFolderPath = null;
        }

        bool IActivatableCache.IsCacheActive
        {
            // Always reports active, and the setter ignores its value, so the host cannot switch
            // this cache off.
            get { return true; }
            set { }
        }

        /// <summary>
        /// Rereads the document from disk, so any unsaved in-memory edits are discarded; Settings
        /// is not rebuilt from the reloaded document.
        /// </summary>
        void IActivatableCache.ClearCache()
        {
            lock (TemplateSyncAccessLock)
            {
                TemplateXmlDocument = XmlHelper.LoadXmlDocumentFromFile(XmlFilePath);
            }
        }

        DataCacheManagerStatusInformation IActivatableCache.StatusInformation
        {
            // No status information is provided to the cache manager.
            get { return null; }
        }

        public void Reload()
        {
            // Does nothing when the project is not loaded. The path is copied before Close clears
            // it, so Load can reopen the same file.
            if (IsLoaded)
            {
                string xmlFilePath = XmlFilePath;
                Close();
                Load(new FileOrDirectoryInfo(xmlFilePath));
            }
        }
    }
}
