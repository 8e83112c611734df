/*
 * Serves as the abstract base for a Windows Forms application host. It caches build information,
 * resolves the UI language once, and keeps three external-editor command lines, which are restored
 * at start and written back on every change. A subclass calls InitializeInstance at start-up,
 * which restores the editor settings, picks the language, creates the AppCacheManager and finally
 * sets IsInitialized. It calls ExitInstance at shutdown, which raises Exiting unless IsExiting is
 * already set, saves the settings, finishes the thread pool manager and configuration, and clears
 * temporary files. Configuration and the thread pool manager are created lazily on first access,
 * and exceptions shown as help links are kept in a map keyed by the number inside the link.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using ZetaLongPaths;
using NorvoFen.BackendRuntime.Helper;
using NorvoFen.CommonInterfaces;
using NorvoFen.LegacyRuntimeBase.App;
using NorvoFen.LegacyRuntimeBase.Caching;
using NorvoFen.LegacyRuntimeBase.Sys;
using NorvoFen.LegacyRuntimeBase.TemporaryFiles;
using NorvoFen.LegacyRuntimeBase.ThreadPooling;
using Ralvenor.VoyagerLibrary.Data.Caching;
using Ralvenor.VoyagerLibrary.Logging;
using Ralvenor.VoyagerLibrary.Tools.Storage;

namespace NorvoFen.LegacyRuntimeBase.AppHost
{
    public abstract class RuntimeBaseHost : IRuntimeBaseHost, IAppCacheManagerHolder, IExceptionNotify
    {
        #region Constants and Fields

        /// <summary>
        /// Filled by GetFormattedMessagePlusHelpLink and read by GetExceptionForStoredLinkID, so
        /// the number inside an "app:ShowExceptionContextMenu(id)" link leads back to its
        /// exception.
        /// </summary>
        private readonly Dictionary<int, Exception> _exceptionLinkMap = new Dictionary<int, Exception>();

        private readonly FastSmartWeakEvent<ExceptionOccurredEventHandler> _exceptionOccurred = new FastSmartWeakEvent<ExceptionOccurredEventHandler>();

        private readonly FastSmartWeakEvent<EventHandler> _exiting = new FastSmartWeakEvent<EventHandler>();

        /// <summary>
        /// Guards both ForcedApplicationExit and the one-time creation of the thread pool manager.
        /// </summary>
        private readonly object _thisLock = new object();

        private DateTime? _applicationBuildDate;

        private Version _applicationBuildVersion;

        private bool _forcedApplicationExit;

        private string _htmlTextExternEditorCommandLine;

        private string _imageAssetExternEditorCommandLine;

        private bool _isLanguageInitialized;

        private System.Globalization.CultureInfo _mainCulture;

        private RuntimeBaseConfiguration _runtimeBaseConfiguration;

        private string _textExternEditorCommandLine;

        /// <summary>
        /// Volatile because ThreadPoolManager reads it outside the lock in its double-checked
        /// creation.
        /// </summary>
        private volatile ThreadPoolManager _threadPoolManager;

        #endregion

        #region Properties

        public abstract ZlpDirectoryInfo CurrentUserStorageBaseFolderPath { get; }

        public abstract ZlpFileInfo ExternalConfigurationFilePath { get; }

        public abstract IntPtr MainFormHandle { get; }

        public abstract string ApplicationLicenseShortName { get; }

        public abstract ZlpDirectoryInfo ApplicationResourcesFolder { get; }

        /// <summary>
        /// Each set writes all three editor command lines through saveSettings, not only this one.
        /// </summary>
        public string ImageAssetExternEditorCommandLine
        {
            get
            {
                return _imageAssetExternEditorCommandLine;
            }

            set
            {
                _imageAssetExternEditorCommandLine = value;
                saveSettings();
            }
        }

        public abstract ZlpDirectoryInfo ApplicationPlugInsFolder { get; }

        public string HtmlTextExternEditorCommandLine
        {
            get
            {
                return _htmlTextExternEditorCommandLine;
            }

            set
            {
                _htmlTextExternEditorCommandLine = value;
                saveSettings();
            }
        }

        public string TextExternEditorCommandLine
        {
            get
            {
                return _textExternEditorCommandLine;
            }

            set
            {
                _textExternEditorCommandLine = value;
                saveSettings();
            }
        }

        public abstract DataCacheManager SqlCacheManager { get; }

        /// <summary>
        /// Falls back to the executing assembly when GetEntryAssembly returns null, which happens
        /// when no managed entry point started the process.
        /// </summary>
        public static Version EntryAssemblyVersion
        {
            get
            {
                Assembly assembly = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
                return assembly.GetName().Version;
            }
        }

        public static string EntryAssemblyLocation
        {
            get
            {
                Assembly assembly = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
                return assembly.Location;
            }
        }

        /// <summary>
        /// GetCallingAssembly here yields the assembly of the code that read this property.
        /// </summary>
        public static string CallingAssemblyLocation
        {
            get
            {
                Assembly assembly = Assembly.GetCallingAssembly();
                return assembly.Location;
            }
        }

        public static string ExecutingAssemblyLocation
        {
            get
            {
                Assembly assembly = Assembly.GetExecutingAssembly();
                return assembly.Location;
            }
        }

        public FastSmartWeakEvent<ExceptionOccurredEventHandler> ExceptionOccurred
        {
            get
            {
                return _exceptionOccurred;
            }
        }

        public bool IsInitialized { get; private set; }

        public FastSmartWeakEvent<EventHandler> Exiting
        {
            get
            {
                return _exiting;
            }
        }

        /// <summary>
        /// Setting true also sets IsExiting, so a later ExitInstance will not raise Exiting.
        /// Setting false leaves IsExiting as it was.
        /// </summary>
        public bool ForcedApplicationExit
        {
            get
            {
                lock (_thisLock)
                {
                    return _forcedApplicationExit;
                }
            }

            set
            {
                lock (_thisLock)
                {
                    _forcedApplicationExit = value;

                    if (value)
                    {
                        IsExiting = true;
                    }
                }
            }
        }

        public void ExecuteHelp()
        {
            ShowPdfManual();
        }

        /// <summary>
        /// With link support, a random positive number keys the exception in the map and becomes
        /// the link target. Otherwise a plain resource text is appended. The message gets exactly
        /// one trailing period: "Not found. " trims to "Not found.", then to "Not found", and
        /// becomes "Not found.". A blank line then separates it from the link text.
        /// </summary>
        public string GetFormattedMessagePlusHelpLink(Exception x, bool isAHrefCapable)
        {
            string s;
            if (isAHrefCapable)
            {
                var id = Math.Abs(Guid.NewGuid().ToString().GetHashCode());
                _exceptionLinkMap[id] = x;
                var url = $"app:ShowExceptionContextMenu({id})";
                s = $"<a href=\"{url}\">{Properties.Resources.Str_Host_ShowMoreInformation}</a>.";
            }
            else
            {
                s = string.Format(Properties.Resources.Str_Host_ShowMoreInformation2);
            }

            var message = x.Message.TrimEnd().TrimEnd('.') + ".";

            return message + Environment.NewLine + Environment.NewLine + s;
        }

        /// <summary>
        /// The trimmed command goes between placeholders that BackendHelper expands. For example, "
        /// Foo" becomes "{DispatchUrl}?Cmd=Foo&amp;{DefaultAppParams}" before expansion.
        /// </summary>
        public string GetOnlineCommandUrl(string command)
        {
            var url = BackendHelper.ExpandBackendUrlPlaceholder($"{{DispatchUrl}}?Cmd={command.Trim()}&{{DefaultAppParams}}");
            return url;
        }

        public abstract void HideSplash();

        public bool IsManufacturerInstallation { get; protected set; }

        /// <summary>
        /// Reading this resolves the UI language on first use if InitializeInstance has not yet
        /// done so.
        /// </summary>
        public string UsedUILanguage2
        {
            get
            {
                checkInitializeLanguage();

                return CultureHelper.GetSupportedLanguage2(_mainCulture);
            }
        }

        public Version ApplicationBuildVersion
        {
            get
            {
                if (_applicationBuildVersion == null)
                {
                    _applicationBuildVersion = EntryAssemblyVersion;
                }

                return _applicationBuildVersion;
            }
        }

        /// <summary>
        /// Computed once and cached. It uses the last write time of the entry assembly file, or the
        /// current time when that assembly has no file location.
        /// </summary>
        public DateTime ApplicationBuildDate
        {
            get
            {
                if (!_applicationBuildDate.HasValue)
                {
                    if (string.IsNullOrEmpty(EntryAssemblyLocation))
                    {
                        _applicationBuildDate = DateTime.Now;
                    }
                    else
                    {
                        var info = new ZlpFileInfo(EntryAssemblyLocation);
                        _applicationBuildDate = info.LastWriteTime;
                    }
                }

                return _applicationBuildDate.Value;
            }
        }

        public string ApplicationBuildFlavour
        {
            get
            {
                return "RELEASE";
            }
        }

        public bool UseApplicationLevelCaching
        {
            get
            {
                return RuntimeBaseConfiguration.UseApplicationLevelCaching;
            }
        }

        public AppCacheManager AppCacheManager { get; private set; }

        /// <summary>
        /// Created on first access without locking, unlike ThreadPoolManager.
        /// </summary>
        public RuntimeBaseConfiguration RuntimeBaseConfiguration
        {
            get
            {
                if (_runtimeBaseConfiguration == null)
                {
                    _runtimeBaseConfiguration = RuntimeBaseConfiguration.Create(this);
                }

                return _runtimeBaseConfiguration;
            }
        }

        public bool IsExiting { get; set; }

        public abstract bool PauseAllIdleProcessing { get; set; }

        public void ApplyCulture()
        {
            checkInitializeLanguage();

            CultureHelper.ApplyCultureToCurrentThread(_mainCulture);
        }

        /// <summary>
        /// Double-checked locking, so concurrent first reads still create only one manager.
        /// </summary>
        public ThreadPoolManager ThreadPoolManager
        {
            get
            {
                if (_threadPoolManager == null)
                {
                    lock (_thisLock)
                    {
                        if (_threadPoolManager == null)
                        {
                            _threadPoolManager = CreateThreadPoolManager();
                        }
                    }
                }

                return _threadPoolManager;
            }
        }

        #endregion

        #region Public methods

        public abstract void NotifyAboutException(Exception x, IWin32Window hint);

        /// <summary>
        /// Returns null for an id that no formatted message produced.
        /// </summary>
        public Exception GetExceptionForStoredLinkID(int id)
        {
            Exception x;

            if (!_exceptionLinkMap.TryGetValue(id, out x))
            {
                return null;
            }

            return x;
        }

        /// <summary>
        /// Only constructs a TemporaryFile for the path and traces its string form; the instance is
        /// not kept by this class.
        /// </summary>
        public void RememberTemporaryFileToCleanup(string filePath)
        {
            var tempFile = new TemporaryFile(filePath);
            System.Diagnostics.Trace.TraceInformation(tempFile.ToString());
        }

        public abstract void ShowPdfManual();

        #endregion

        #region Methods

        /// <summary>
        /// Convert.ToString turns a missing stored value into an empty string. The language is
        /// resolved before AppCacheManager is built, and IsInitialized is set only after both.
        /// </summary>
        protected virtual void InitializeInstance()
        {
            SeoReleatedStatistics.Instance.NotifyProgrammStarted();

            _imageAssetExternEditorCommandLine = Convert.ToString(PersistanceHelper.RestoreValue("ImageAssetExternEditorCommandLine"));
            _htmlTextExternEditorCommandLine = Convert.ToString(PersistanceHelper.RestoreValue("HtmlTextExternEditorCommandLine"));
            _textExternEditorCommandLine = Convert.ToString(PersistanceHelper.RestoreValue("TextExternEditorCommandLine"));

            checkInitializeLanguage();
            AppCacheManager = new AppCacheManager(this);
            IsInitialized = true;
        }

        /// <summary>
        /// If ForcedApplicationExit already set IsExiting, Exiting is not raised here. Reading
        /// ThreadPoolManager creates a manager just to finish it if none existed yet.
        /// </summary>
        protected virtual void ExitInstance()
        {
            SeoReleatedStatistics.Instance.NotifyProgrammFinished();

            if (!IsExiting)
            {
                IsExiting = true;
                OnExiting(EventArgs.Empty);
            }

            saveSettings();

            ThreadPoolManager.Finish();
            RuntimeBaseConfiguration.Finish();

            TemporaryFileManager.Instance.Clear();
        }

        protected virtual void OnExiting(EventArgs args)
        {
            var handler = Exiting;
            if (handler != null)
            {
                handler.Raise(this, args);
            }
        }

        /// <summary>
        /// Every setter of the three command-line properties and ExitInstance call this, each time
        /// writing all three keys.
        /// </summary>
        private void saveSettings()
        {
            PersistanceHelper.SaveValue("ImageAssetExternEditorCommandLine", _imageAssetExternEditorCommandLine);
            PersistanceHelper.SaveValue("HtmlTextExternEditorCommandLine", _htmlTextExternEditorCommandLine);
            PersistanceHelper.SaveValue("TextExternEditorCommandLine", _textExternEditorCommandLine);
        }

        /// <summary>
        /// The flag is set before any work, so a second call returns at once. It is not locked
        /// against concurrent first calls.
        /// </summary>
        private void checkInitializeLanguage()
        {
            if (!_isLanguageInitialized)
            {
                _isLanguageInitialized = true;

                LogCentral.Current.LogInfo("About to initialize languages.");

                System.Globalization.CultureInfo mainCulture = null;

                // The command-line value counts only when it is exactly two characters long.
                if (!string.IsNullOrEmpty(ProducerCommandLineInfo.Current.Language2) && ProducerCommandLineInfo.Current.Language2.Length == 2)
                {
                    mainCulture = CultureHelper.GetSupportedUICultureFromTwoLetterIsoLanguageName(ProducerCommandLineInfo.Current.Language2);
                }

                if (mainCulture == null)
                {
                    // The "language" app setting may be longer; only its first two characters are
                    // used, so "de-DE" is looked up as "de".
                    var l2 = System.Configuration.ConfigurationManager.AppSettings["language"];
                    if (!string.IsNullOrEmpty(l2) && l2.Length >= 2)
                    {
                        mainCulture = CultureHelper.GetSupportedUICultureFromTwoLetterIsoLanguageName(l2.Substring(0, 2));
                    }
                }

                if (mainCulture == null)
                {
                    // Used when neither source gave a supported culture; it matches the current
                    // culture against the supported UI cultures.
                    mainCulture = CultureHelper.GetMatchingCulture(CultureHelper.SupportedUICultures, Application.CurrentCulture);
                }

                // Applied to UI elements before the culture is stored, so UsedUILanguage2 and
                // ApplyCulture only ever see the resolved value.
                CultureHelper.ApplyCultureToAllUIElements(mainCulture);

                _mainCulture = mainCulture;
            }
        }

        protected void OnExceptionOccurred(ExceptionOccurredEventArgs args)
        {
            if (ExceptionOccurred != null)
            {
                ExceptionOccurred.Raise(this, args);
            }
        }

        private ThreadPoolManager CreateThreadPoolManager()
        {
            return new ThreadPoolManager(this);
        }

        private static readonly object TlsLock = new object();

        /// <summary>
        /// Stores the host in the calling thread's named slot "Host", so each thread that needs it
        /// must call this itself. The static lock serializes the lookup or allocation of that slot.
        /// </summary>
        public static void SetToTls(IRuntimeBaseHost host)
        {
            lock (TlsLock)
            {
                Thread.SetData(Thread.GetNamedDataSlot("Host"), host);
            }
        }

        #endregion
    }
}
