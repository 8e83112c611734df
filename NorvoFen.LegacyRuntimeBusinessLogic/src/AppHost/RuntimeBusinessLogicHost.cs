/*
 * Runs the application host for the business-logic layer. It creates the folder storage manager,
 * the global and per-user XML settings stores and the license manager, and it hands out the
 * current web project. InitializeInstance must run first, because the license manager reads its
 * values back through the settings stores, which it picks by value name. ExitInstance flushes both
 * stores before and after base shutdown. The host also hooks file-path macro expansion into
 * LogCentral and loads HTML resource files with macro expansion and caching. Derived hosts supply
 * the members declared abstract here, such as URLs, proxies, shell launching and cache clearing.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using ZetaLongPaths;
using NorvoFen.LegacyRuntimeBase.App;
using NorvoFen.LegacyRuntimeBase.AppHost;
using NorvoFen.LegacyRuntimeBase.Sys;
using NorvoFen.LegacyRuntimeBusinessLogic.BackupAndRestore.Backup;
using NorvoFen.LegacyRuntimeBusinessLogic.FolderStorages;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Misc;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.LicensingV12;
using NorvoFen.LicensingV125;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Common.IO;
using Ralvenor.VoyagerLibrary.Logging;
using Ralvenor.VoyagerLibrary.Tools.Storage;

namespace NorvoFen.LegacyRuntimeBusinessLogic.AppHost
{
    public abstract class RuntimeBusinessLogicHost:RuntimeBaseHost, IRuntimeBusinessLogicHost, IExceptionNotify, IWebEnvironment, ILicensingAppHostConnector, IBackupEnvironment
    {
        /// <summary>
        /// Holds expanded resource text, keyed by the exact string passed to ReadHtmlResourceFile,
        /// for the life of the host. The keys are case-sensitive, so "Index.html" and "index.html"
        /// are cached separately.
        /// </summary>
        readonly Dictionary<string, string> _cacheForReadHtmlResourceFile = new Dictionary<string, string>();
        readonly FolderStorageManager _folderStorageManager;

        /// <summary>
        /// Records whether settings.xml was already on disk before InitializeInstance built the
        /// global store.
        /// </summary>
        bool _globalSettingsFilePathExistsOnStartup;

        /// <summary>
        /// Re-entrancy guard for resolveMacro, set only while a lookup is running.
        /// </summary>
        bool _insideResolve;
        bool _reloadWebProjectOnFolderPathChange = true;
        /// <summary>
        /// Created lazily by the WebProject getter or ClearWebProject; null until then.
        /// </summary>
        WebProject _webProject;

        /// <summary>
        /// The derived host supplies these members, and nothing in this class gives them defaults.
        /// </summary>
        public abstract ZlpDirectoryInfo OverridePackagingBaseFolderPath{get;}
        public abstract void ShellExecute(string url);
        public abstract string HighLevelExpandParameters(string url);
        public abstract LayoutManager LayoutManager{get;}
        public abstract string PreviewWebServerBaseUrl{get;}
        public abstract string PreviewWebServerGetFileUrl{get;}
        public abstract string OutputPreviewWebServerBaseUrl{get;}
        public abstract string PreviewWebServerInlineEditingBaseUrl{get;}
        public abstract IWebProxy GetProxy();
        public abstract void ClearSqlCacheManager();
        public abstract void ClearAppCacheManager();
        public abstract string ExpandCommonUrlParameters(string url);

        protected RuntimeBusinessLogicHost()
        {
            // The storage manager is built first because every folder property below forwards to
            // it, and so does the macro resolver.
            _folderStorageManager=new FolderStorageManager(this);
            // Makes LogCentral.ExpandFilePathMacros call back into this host, so log paths and the
            // resources read by readTextFile can use the CurrentUserStorageBaseFolderPath macro.
            LogCentral.MacroResolver=new ExpandFilePathMacrosResolverWrapper(resolveMacro);
        }

        void resolveMacro(string macroName, ref string macroValueToReplaceWith)
        {
            // A nested call made while a lookup is running leaves the value as it is, so a lookup
            // that triggers expansion again cannot recurse.
            if(!_insideResolve)
            {
                _insideResolve=true;
                try
                {
                    // Only this one macro name is handled, and any other name keeps its current
                    // value.
                    switch(macroName)
                    {
                        case "CurrentUserStorageBaseFolderPath":
                            macroValueToReplaceWith=FolderStorageManager.CurrentUserStorageBaseFolderPath.FullName;
                            break;
                    }
                }
                finally
                {
                    _insideResolve=false;
                }
            }
        }

        public IPersistentPairStorage GlobalPersistentStorage { get; private set; }

        public IPersistentPairStorage UserPersistentStorage { get; private set; }

        public bool GlobalSettingsFilePathExistsOnStartup
        {
            get{ return _globalSettingsFilePathExistsOnStartup;}
        }

        public bool WantPerformFirstStartOperations
        {
            get { return _folderStorageManager.WantPerformFirstStartOperations; }
            set { _folderStorageManager.WantPerformFirstStartOperations=value;}
        }

        public ZlpDirectoryInfo PackagingFolder{get{return _folderStorageManager.PackagingFolder;}}
        public ZlpDirectoryInfo StationaryNewFolder{get{return _folderStorageManager.StationaryNewFolder;}}
        public ZlpDirectoryInfo StationaryNewImportFolder{get{return _folderStorageManager.StationaryNewImportFolder;}}
        public ZlpDirectoryInfo MiscSettingsFolderPath{get{return _folderStorageManager.MiscSettingsFolderPath;}}

        /// <summary>
        /// On the first call this creates the project and subscribes the loaded, closed and closing
        /// handlers. On later calls it keeps the old Events object, then clears and disposes the
        /// old project. The new project takes those events through Assign, so existing subscribers
        /// stay attached without subscribing twice.
        /// </summary>
        public void ClearWebProject()
        {
            if (_webProject==null)
            {
                _webProject=ManufactureNewWebProject(false);
                _webProject.Events.Loaded.Add(WebProjectLoaded);
                _webProject.Events.Closed.Add(WebProjectClosed);
                _webProject.Events.Closing.Add(WebProjectClosing);
            }
            else
            {
                WebProjectEvents events=_webProject.Events;
                _webProject.Clear();
                ((IDisposable)_webProject).Dispose();
                _webProject=null;
                _webProject=ManufactureNewWebProject(false);
                _webProject.Events.Assign(events);
            }
        }

        public ILicenseCheckInformer LicenseCheckInformer { get; set; }

        public bool ReloadWebProjectOnFolderPathChange
        {
            get { return _reloadWebProjectOnFolderPathChange; }
            set { _reloadWebProjectOnFolderPathChange=value; }
        }

        public bool IsNonblockingGui { get; protected set; }

        public LicenseManager LicenseManager{ get; private set; }

        /// <summary>
        /// Returns the license key's text before the first hyphen. For example, "ABC-1234" gives
        /// "ABC". It returns an empty string when there is no license manager, no current version,
        /// no key, no hyphen, or a key that starts with a hyphen, such as "-X", where the index is
        /// 0.
        /// </summary>
        public override string ApplicationLicenseShortName
        {
            get
            {
                LicenseManager licenseManager=LicenseManager;
                if (licenseManager==null || licenseManager.CurrentVersion==null)
                    return String.Empty;
                string key=licenseManager.CurrentKey;
                if (String.IsNullOrEmpty(key))
                    return String.Empty;
                int idx=key.IndexOf('-');
                if (idx<=0)
                    return String.Empty;
                return key.Substring(0, idx);
            }
        }

        public FolderStorageManager FolderStorageManager
        {
            get { return _folderStorageManager;}
        }


        public ZlpDirectoryInfo RootInstallationFolder{get{return _folderStorageManager.RootInstallationFolder;}}
        public ZlpDirectoryInfo BackupFolder{get{return _folderStorageManager.BackupFolder;}}
        public ZlpDirectoryInfo WidgetsFolder{get{return _folderStorageManager.WidgetsFolder;}}
        public ZlpDirectoryInfo ApplicationsFolder{get{return _folderStorageManager.ApplicationsFolder;}}
        public override ZlpDirectoryInfo ApplicationResourcesFolder{get{return _folderStorageManager.ApplicationResourcesFolder;}}
        public override ZlpDirectoryInfo ApplicationPlugInsFolder{get{return _folderStorageManager.ApplicationPlugInsFolder;}}
        public ZlpDirectoryInfo ProjectsFolder{get{return _folderStorageManager.ProjectsFolder;}}
        public ZlpDirectoryInfo DocumentationFolder{get{return _folderStorageManager.DocumentationFolder;}}
        public ZlpDirectoryInfo StationaryFolder{get{return _folderStorageManager.StationaryFolder;}}
        public ZlpDirectoryInfo LogFilesFolder{get{return _folderStorageManager.LogFilesFolder;}}

        public ZlpDirectoryInfo GlobalLayoutsFolder{get{return _folderStorageManager.GlobalLayoutsFolder;}}
        public ZlpDirectoryInfo LayoutsFolder{get { return GlobalLayoutsFolder;}}

        public override ZlpDirectoryInfo CurrentUserStorageBaseFolderPath{get{return _folderStorageManager.CurrentUserStorageBaseFolderPath;}}
        public override ZlpFileInfo ExternalConfigurationFilePath{get{return _folderStorageManager.ExternalConfigurationFilePath;}}

        /// <summary>
        /// Creates the project on first access and wires its events, the same way the first
        /// ClearWebProject call does.
        /// </summary>
        public WebProject WebProject
        {
            get
            {
                if (_webProject==null)
                {
                    _webProject=ManufactureNewWebProject(false);
                    _webProject.Events.Loaded.Add(WebProjectLoaded);
                    _webProject.Events.Closed.Add(WebProjectClosed);
                    _webProject.Events.Closing.Add(WebProjectClosing);
                }
                return _webProject;
            }
        }

        public Encoding WrittenTextFileEncoding
        {
            get
            {
                // Reads the field rather than the WebProject property, so asking for the encoding
                // never creates a project. With no loaded project it falls back to UTF-8.
                WebProject webProject=_webProject;
                if (webProject==null || !webProject.IsLoaded)
                    return Encoding.UTF8;
                return webProject.SettingsGeneral.WrittenTextFileEncoding;
            }
        }

        public bool WriteTextFilesWithBomIfApplicable
        {
            get
            {
                // Same rule as the encoding: reads the field rather than the property, and with no
                // loaded project text is written with a BOM.
                WebProject webProject=_webProject;
                if (webProject==null || !webProject.IsLoaded)
                    return true;
                return webProject.SettingsGeneral.WriteTextFilesWithBomIfApplicable;
            }
        }

        public WebProject ManufactureNewWebProject(bool isReadOnly)
        {
            WebProject a=new WebProject(this, isReadOnly);
            return a;
        }

        void ILicensingAppHostConnector.StoreLicenseValue(string name, object value)
        {
            // decideStorage picks the store: names that contain "activation" go to the per-user
            // file, and all other names go to the global file.
            PersistanceHelper.SaveValue(decideStorage(name), name, value);
        }

        object ILicensingAppHostConnector.RestoreLicenseValue(string name)
        {
            return PersistanceHelper.RestoreValue(decideStorage(name), name);
        }

        object ILicensingAppHostConnector.RestorePreviousLicenseValue(string name)
        {
            // This host keeps no license values of an earlier version.
            return null;
        }

        public AppHostKind GetCurrentAppHostKind()
        {
            return AppHostKind.ContentProducer;
        }

        int ILicensingAppHostConnector.GetCurrentFeatureValue(FeatureTypes featureType)
        {
            switch(featureType)
            {
                case FeatureTypes.MaxProjectFolders:
                    // Goes through the WebProject property, so a project is created if none exists
                    // yet. MaxProjectFolders is the only feature that is counted, and any other
                    // feature type falls through to the exception.
                    return WebProject.PageManager.GetAllProjectFolders().Count;
            }
            throw new Exception(String.Format(Properties.Resources.RuntimeBusinessLogicHost_GetCurrentFeatureValue_UnknownFeature, featureType));
        }

        void ILicensingAppHostConnector.TerminateApplicationImmediately()
        {
            // The flag is set before Application.Exit, so code that runs during shutdown can tell
            // a forced exit from a normal one.
            ForcedApplicationExit=true;
            Application.Exit();
        }

        public virtual void ExecuteOnlineCommand(string command, IDictionary<string, string> additionalParameters)
        {
            string url=GetOnlineCommandUrl(command);
            if (additionalParameters!=null && additionalParameters.Count>0)
            {
                StringBuilder s=new StringBuilder();
                foreach (KeyValuePair<string, string> tuple in additionalParameters)
                {
                    if (s.Length>0)
                        s.Append('&');
                    s.AppendFormat("{0}={1}", PathHelper.UrlEncode(tuple.Key), PathHelper.UrlEncode(tuple.Value));
                }
                url=url.TrimEnd('&', '?');
                string p=s.ToString().TrimStart('&', '?');
                url=String.Format("{0}{1}{2}", url, url.Contains("?")?"&":"?", p);
            }
            ShellExecute(url);
        }

        /// <summary>
        /// A missing file throws and is not cached, so a later call checks the disk again. Once a
        /// file has been read, later changes to it are not picked up while the host lives.
        /// </summary>
        public string ReadHtmlResourceFile(string fileNameOrRelativePath)
        {
            string result;
            if (_cacheForReadHtmlResourceFile.TryGetValue(fileNameOrRelativePath, out result))
                return result;
            ZlpFileInfo fi=new ZlpFileInfo(ZlpPathHelper.Combine(ApplicationResourcesFolder.FullName, fileNameOrRelativePath));
            if (!fi.Exists)
                throw new Exception(String.Format(Properties.Resources.RuntimeBusinessLogicHost_ReadHtmlResourceFile_FileNotFound, fi.FullName));
            result=readTextFile(fi);
            _cacheForReadHtmlResourceFile[fileNameOrRelativePath]=result;
            return result;
        }

        /// <summary>
        /// Replaces $(ThisFolderPathVirtual) with the file URL of the file's own folder, with
        /// leading and trailing forward slashes removed. It then expands the remaining macros
        /// through LogCentral, which reaches resolveMacro for the user storage folder.
        /// </summary>
        static string readTextFile(ZlpFileInfo filePath)
        {
            ZlpDirectoryInfo di=filePath.Directory;
            if (di==null)throw new NullReferenceException();
            Encoding encoding;
            string allText=UnicodeString.ReadTextFile(filePath, out encoding);
            string s=di.FullName;
            string ss=ProducerPathHelper.ConvertFilePathToFileUrl(s);
            ss=ZlpPathHelper.SetForwardSlashBegin(ss, false);
            ss=ZlpPathHelper.SetForwardSlashEnd(ss, false);
            string result=allText.Replace("$(ThisFolderPathVirtual)", ss);
            result=LogCentral.ExpandFilePathMacros(result);
            return result;
        }

        void WebProjectLoaded(object sender, EventArgs e)
        {
            OnWebProjectLoaded();
        }

        void WebProjectClosing(object sender, EventArgs e)
        {
        }

        void WebProjectClosed(object sender, EventArgs e)
        {
            OnWebProjectClosed();
        }

        protected virtual void OnWebProjectLoaded()
        {
        }

        protected virtual void OnWebProjectClosed()
        {
        }

        protected override void InitializeInstance()
        {
            // Whether the file exists is recorded before the store objects are built, so
            // GlobalSettingsFilePathExistsOnStartup shows the state of the disk at startup.
            ZlpFileInfo settingsFile=new ZlpFileInfo(ZlpPathHelper.Combine(MiscSettingsFolderPath.FullName, "settings.xml"));
            _globalSettingsFilePathExistsOnStartup=settingsFile.Exists;
            GlobalPersistentStorage=new PersistentXmlFilePairStorage
                                    {
                                        FilePath=settingsFile.FullName,
                                        AsyncStore=true,
                                    };
            UserPersistentStorage=new PersistentXmlFilePairStorage
                                  {
                                      FilePath=ZlpPathHelper.Combine(MiscSettingsFolderPath.FullName, String.Format("settings-{0}@{1}.xml", Environment.UserName.ToLowerInvariant(), Environment.UserDomainName.ToLowerInvariant())),
                                      AsyncStore=true,
                                  };
            ((PersistentXmlFilePairStorage)GlobalPersistentStorage).Error+=GlobalPersistentStorageError;
            ((PersistentXmlFilePairStorage)UserPersistentStorage).Error+=UserPersistentStorageError;
            // Both stores and PersistanceHelper.Storage are set before the license manager is
            // created, because restoring the license reads values through decideStorage.
            PersistanceHelper.Storage=UserPersistentStorage;
            LicenseManager=new LicenseManager(this);
            LicenseManager.RestoreLicenseFromPersistentStorage();
            // The installation counts as a manufacturer installation if any of these holds: the
            // license has the plugins feature, the version type is Complete_Immutable, or the
            // isManufacturerInstallation app setting is true.
            if (LicenseManager.HasFeature(FeatureTypes.PluginsAvailable) || LicenseManager.CurrentVersion.VersionType==VersionTypes.Complete_Immutable || ConvertHelper.ToBoolean(ConfigurationManager.AppSettings["isManufacturerInstallation"]))
            {
                IsManufacturerInstallation=true;
            }
            // A portable start with a license that lacks the free non-commercial feature throws
            // here, before base.InitializeInstance runs.
            if (ProducerCommandLineInfo.Current.IsPortable && !LicenseManager.HasFeature(FeatureTypes.ContentProducer_FreeNonCommercialVersion))
                throw new Exception(Properties.Resources.RuntimeBusinessLogicHost_InitializeInstance_NonPortable);
            base.InitializeInstance();
        }

        static void GlobalPersistentStorageError(object sender, PersistentPairStorageErrorEventArgs e)
        {
            doHandlePersistentStorageError(e);
        }

        static void UserPersistentStorageError(object sender, PersistentPairStorageErrorEventArgs e)
        {
            doHandlePersistentStorageError(e);
        }

        /// <summary>
        /// A failed store operation is retried while RetryCount is at most 2. Each retry first
        /// pumps pending window messages and yields the thread. A count of 3 or more gives up with
        /// NoRetry.
        /// </summary>
        static void doHandlePersistentStorageError(PersistentPairStorageErrorEventArgs args)
        {
            if (args.RetryCount<=2)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(0);
                args.Result=CheckHandleExceptionResult.Retry;
                return;
            }
            args.Result=CheckHandleExceptionResult.NoRetry;
        }

        protected override void ExitInstance()
        {
            // Exiting is raised only once, even if ExitInstance is called more than once.
            if (!IsExiting)
            {
                IsExiting=true;
                OnExiting(EventArgs.Empty);
            }
            PersistentXmlFilePairStorage a=GlobalPersistentStorage as PersistentXmlFilePairStorage;
            PersistentXmlFilePairStorage h=UserPersistentStorage as PersistentXmlFilePairStorage;
            // Both stores switch to synchronous writes and flush before base shutdown. They flush
            // again afterwards, so values written during base.ExitInstance also reach the files.
            if (a!=null)
            {
                a.AsyncStore=false;
                a.Flush();
            }
            if (h!=null)
            {
                h.AsyncStore=false;
                h.Flush();
            }
            base.ExitInstance();
            if (a!=null)
            {
                a.AsyncStore=false;
                a.Flush();
            }
            if (h!=null)
            {
                h.AsyncStore=false;
                h.Flush();
            }
        }

        /// <summary>
        /// Uses the assembly of the concrete host type, which may differ from this class's
        /// assembly. Trimming the trailing separators makes GetParentPath move one level up. For
        /// example, C:\App\bin\host.exe gives C:\App.
        /// </summary>
        public ZlpDirectoryInfo GetRootInstallationFolder()
        {
            Type type=GetType();
            Assembly assembly=type.Assembly;
            string dirPath=ZlpPathHelper.GetDirectoryPathNameFromFilePath(assembly.Location);
            if (dirPath==null)
                throw new Exception();

            string s=ZlpPathHelper.GetParentPath(dirPath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));
            return new ZlpDirectoryInfo(s);
        }

        /// <summary>
        /// Returns the folder that holds the concrete host type's assembly itself. For example,
        /// C:\App\bin\host.exe gives C:\App\bin.
        /// </summary>
        public ZlpDirectoryInfo GetApplicationsFolder()
        {
            Type type=GetType();
            Assembly assembly=type.Assembly;
            string dirPath=ZlpPathHelper.GetDirectoryPathNameFromFilePath(assembly.Location);
            if (dirPath==null)
                throw new Exception();
            string s=dirPath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            return new ZlpDirectoryInfo(s);
        }

        IPersistentPairStorage decideStorage(string name)
        {
            // The match ignores case, so "UserActivationKey" goes to the per-user store. A null
            // name, or any name without "activation", goes to the global store.
            if (name!=null  && name.ToLowerInvariant().Contains("activation"))
                return UserPersistentStorage;
            return GlobalPersistentStorage;
        }
    }
}
