/*
 * Sets up and tears down a desktop application's shared runtime services around a host object that
 * derived classes complete. InitializeInstance hooks assembly resolution, sets Json.NET defaults,
 * opens the global and per-user XML settings storages (moving unparsable files aside first) and
 * wires their error handlers. It then runs thread-pool, statistics, licensing and language setup,
 * in that order. ExitInstance signals exit through a cancellation token and flushes both storages
 * before and again after the thread pool, configuration and temporary files are shut down. State
 * shared between methods includes that token, a culture resolved once on first use, and a map from
 * numeric link IDs to exceptions used by help links.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Common.IO;
using Ralvenor.VoyagerLibrary.Logging;
using Ralvenor.VoyagerLibrary.Tools.Storage;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBase;
using NorvoFen.RuntimeBase.App;
using NorvoFen.RuntimeBase.Configuration;
using NorvoFen.RuntimeBase.Data;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBase.TemporaryFiles;
using NorvoFen.RuntimeBase.ThreadPooling;
using NorvoFen.RuntimeBusinessLogic.FolderStorages;
using NorvoFen.RuntimeBusinessLogic.Publishing.Testing;
using ZetaShortPaths;
using NorvoFen.BackendRuntime.Helper;

namespace NorvoFen.RuntimeApp.AppHost
{
    /// <summary>
    /// Derived hosts supply licensing, thread-pool setup, URL expansion, shell execution and
    /// exception notification; the storage properties stay null until InitializeInstance has run.
    /// </summary>
    public abstract class RuntimeAppBaseHost : IConfigurationFilePathProvider, IFolderStorageEnvironment, IThreadPoolEnvironment, IPhpCheckEnvironment, IGlobalFolderEnvironment
    {
        /// <summary>
        /// Keyed by simple assembly name (the part before the first comma); the resolve handler
        /// looks here after the optional hook and before the loaded assemblies.
        /// </summary>
        private static readonly IDictionary<string, Assembly> _additional = new Dictionary<string, Assembly>();

        /// <summary>
        /// Serializes assembly resolution together with _isInsideAssemblyResolve; other threads
        /// wait here while one resolve is in progress.
        /// </summary>
        private readonly object _thisLock = new object();

        /// <summary>
        /// Once cancelled, a CancellationTokenSource cannot be reset, so IsExiting stays true for
        /// the rest of the process, and later Cancel calls have no further effect.
        /// </summary>
        private readonly CancellationTokenSource _isExiting = new CancellationTokenSource();

        /// <summary>
        /// Filled by GetFormattedMessagePlusHelpLink and read by GetExceptionForStoredLinkID;
        /// entries are only ever added.
        /// </summary>
        private readonly IDictionary<int, Exception> _exceptionLinkMap = new Dictionary<int, Exception>();

        private readonly FolderStorageManager _folderStorageManager;

        public FastSmartWeakEvent<EventHandler<ExceptionOccurredEventArgs>> ExceptionOccurred { get; } = new FastSmartWeakEvent<EventHandler<ExceptionOccurredEventArgs>>();

        /// <summary>
        /// The folder manager gets this host as its environment, so it can call the abstract
        /// members that a derived class implements.
        /// </summary>
        protected RuntimeAppBaseHost()
        {
            _folderStorageManager = new FolderStorageManager(this);
            // The macro resolver is a static setting on LogCentral, so the most recently
            // constructed host's expandFilePathMacros is the one used.
            global::Ralvenor.VoyagerLibrary.Logging.LogCentral.MacroResolver = new ExpandFilePathMacrosResolverWrapper(expandFilePathMacros);

            global::Ralvenor.VoyagerLibrary.Logging.LogCentral.WantAddTraceListener = true;
        }

        /// <summary>
        /// Each step depends on the one before it: storages need the repaired files, the thread
        /// pool is assigned to the storages before InitializeThreadPool runs, and IsInitialized
        /// becomes true only if every step completes without throwing.
        /// </summary>
        protected virtual void InitializeInstance()
        {
            populateAssembliesToLoad();
            // The same handler serves both normal and reflection-only loads.
            AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;
            AppDomain.CurrentDomain.ReflectionOnlyAssemblyResolve += CurrentDomain_AssemblyResolve;

            checkAllowInvalidSslCertificates();

            // DefaultSettings is a factory, so each default serializer gets fresh settings; enums
            // are written as camel-case strings, e.g. a member named MyValue becomes "myValue".
            JsonConvert.DefaultSettings =
                () =>
                    {
                        var ss = new JsonSerializerSettings();
                        ss.Converters.Add(
                            new StringEnumConverter { NamingStrategy = new CamelCaseNamingStrategy() });

                        return ss;
                    };

            var fiGlobalSettingsFilePath =
                new FileInfo(
                    ZspPathHelper.Combine(_folderStorageManager.MiscSettingsFolderPath?.FullName ?? string.Empty, "settings.xml")
                    ?? string.Empty);
            // Captured before the storage object is created, so it reports whether the file
            // existed at startup.
            GlobalSettingsFilePathExistsOnStartup = fiGlobalSettingsFilePath.Exists;

            var globalSettingsFilePath = fiGlobalSettingsFilePath.FullName;
            var userSettingsFilePath =
                ZspPathHelper.Combine(
                    _folderStorageManager.MiscSettingsFolderPath?.FullName,
                    $"settings-{Environment.UserName}@{Environment.UserDomainName}.xml".ToLowerInvariant());

            // A failure is logged to every channel and then rethrown, so no later initialization
            // step runs and IsInitialized stays false.
            try
            {
                LicenseDiagnosticLog.Current.StorageSnapshot("before-load", "global", globalSettingsFilePath);
                checkFixXmlFile(globalSettingsFilePath, "global");
                var ss = new ProducerPersistentXmlFilePairStorage { FilePath = globalSettingsFilePath, AsyncStore = true };

                GlobalPersistentStorage = ss;
                LicenseDiagnosticLog.Current.StorageSnapshot("storage-created", "global", globalSettingsFilePath);
            }
            catch (Exception ex)
            {
                LicenseDiagnosticLog.Current.Failure("storage-load-failed", "global", ex);
                LogAndTraceHelper.LogInfo(ex, $"Fehler beim Laden von XML-Konfigurationsdatei '{globalSettingsFilePath}'.");
                QuickLogger2.Log($"Fehler beim Laden von XML-Konfigurationsdatei '{globalSettingsFilePath}'.");
                QuickLogger2.Log(ex.GetInnermostException()?.Message);
                QuickLogger2.Log(ex.ToString());
                throw;
            }

            // Same sequence as for the global file, with the user scope label for the diagnostic
            // log.
            try
            {
                LicenseDiagnosticLog.Current.StorageSnapshot("before-load", "user", userSettingsFilePath);
                checkFixXmlFile(userSettingsFilePath, "user");
                var ss = new ProducerPersistentXmlFilePairStorage { FilePath = userSettingsFilePath, AsyncStore = true };
                UserPersistentStorage = ss;
                LicenseDiagnosticLog.Current.StorageSnapshot("storage-created", "user", userSettingsFilePath);
            }
            catch (Exception ex)
            {
                LicenseDiagnosticLog.Current.Failure("storage-load-failed", "user", ex);
                LogAndTraceHelper.LogInfo(ex, $"Fehler beim Laden von XML-Konfigurationsdatei '{userSettingsFilePath}'.");
                QuickLogger2.Log($"Fehler beim Laden von XML-Konfigurationsdatei '{userSettingsFilePath}'.");
                QuickLogger2.Log(ex.GetInnermostException()?.Message);
                QuickLogger2.Log(ex.ToString());
                throw;
            }

            ((PersistentXmlFilePairStorage)GlobalPersistentStorage).Error += GlobalPersistentStorageError;
            ((PersistentXmlFilePairStorage)UserPersistentStorage).Error += UserPersistentStorageError;

            ((PersistentXmlFilePairStorage)GlobalPersistentStorage).ThreadPool = ThreadPoolManager.Instance;
            ((PersistentXmlFilePairStorage)UserPersistentStorage).ThreadPool = ThreadPoolManager.Instance;

            // The user storage, not the global one, becomes the default storage for
            // PersistanceHelper.
            PersistanceHelper.Storage = UserPersistentStorage;

            // Runs after both storages are wired to ThreadPoolManager.Instance and before
            // licensing and language setup.
            InitializeThreadPool();
            SeoReleatedStatistics.Instance.NotifyProgrammStarted();
            InitializeLicensing();
            checkInitializeLanguage();

            IsInitialized = true;
        }

        /// <summary>
        /// Returns quietly if the file does not exist. It reads the whole file with
        /// FileShare.ReadWrite, so the read succeeds even while another handle has it open for
        /// writing. If parsing fails, the file is renamed, so nothing is left at the original path
        /// when the storage is created.
        /// </summary>
        private static void checkFixXmlFile(string filePath, string scope)
        {
            if (!File.Exists(filePath))
            {
                return;
            }

            try
            {
                var xmlDocument = new XmlDocument();
                using (var tfs = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    using (var sr = new StreamReader(tfs, Encoding.UTF8))
                    {
                        xmlDocument.LoadXml(sr.ReadToEnd());
                    }
                }
            }
            catch (Exception ex)
            {
                // The suffix is local time to the second, e.g. settings.xml becomes
                // settings.xml.corrupt-<yyyyMMdd-HHmmss>.xml; if a file with that name already
                // exists, File.Move throws and the rethrow below is taken.
                var backupFileName = filePath + $".corrupt-{DateTime.Now:yyyyMMdd-HHmmss}.xml";
                LicenseDiagnosticLog.Current.Failure("xml-recovery-requested", scope, ex);
                try
                {
                    File.Move(filePath, backupFileName);
                    LicenseDiagnosticLog.Current.StorageSnapshot("xml-recovery-moved", scope, backupFileName);
                }
                catch (Exception moveException)
                {
                    LicenseDiagnosticLog.Current.Failure("xml-recovery-move-failed", scope, moveException);
                    // Rethrown so the caller's catch logs the failure and stops initialization.
                    throw;
                }

                QuickLogger2.Log($"Corrupt XML file '{filePath}' moved to '{backupFileName}'.");
                QuickLogger2.Log(ex.GetInnermostException()?.Message);
                QuickLogger2.Log(ex.ToString());
            }
        }

        private static void populateAssembliesToLoad()
        {
        }

        private Func<ResolveEventArgs, Assembly> AdditionalAssemblyResolve { get; set; }
        private Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            lock (_thisLock)
            {
                // Monitor locks are reentrant on the same thread, so this flag is what stops a
                // nested resolve (triggered from inside this handler) from recursing; the nested
                // request gets null.
                if (_isInsideAssemblyResolve)
                {
                    return null;
                }

                _isInsideAssemblyResolve = true;
                try
                {
                    var handler = AdditionalAssemblyResolve;
                    if (handler != null)
                    {
                        var assembly = handler(args);
                        if (assembly != null)
                        {
                            return assembly;
                        }
                    }
                    var name = args.Name.Split(',')[0];

                    if (_additional.TryGetValue(name, out var tmp))
                    {
                        return tmp;
                    }

                    var assemblyName = args.Name.Split(',')[0];
                    foreach (var currentAssembly in AppDomain.CurrentDomain.GetAssemblies())
                    {
                        var currentName = currentAssembly.GetName();
                        if (currentName.FullName == args.Name || currentName.Name == assemblyName)
                        {
                            return currentAssembly;
                        }
                    }

                    return null;
                }
                finally
                {
                    // Reset in finally so an exception from the hook does not leave resolution
                    // disabled for good.
                    _isInsideAssemblyResolve = false;
                }
            }
        }

        private bool _isInsideAssemblyResolve;

        private static void checkAllowInvalidSslCertificates()
        {
            if (ConvertHelper.ToBoolean(System.Configuration.ConfigurationManager.AppSettings["allowInsecureSslCertificates"]))
            {
                ServicePointManager.ServerCertificateValidationCallback = (sender, cert, chain, errors) =>
                    {
                        return true;
                    };
            }
        }

        /// <summary>
        /// Called from InitializeInstance after the statistics start notification and before
        /// language setup.
        /// </summary>
        protected abstract void InitializeLicensing();

        /// <summary>
        /// Statistics are finished first, with diagnostic snapshots on each side. The storages are
        /// flushed once before shutdown steps that may still write settings, and again afterwards
        /// to persist whatever those steps changed. AsyncStore is switched off before each Flush.
        /// </summary>
        protected virtual void ExitInstance()
        {
            var global = GlobalPersistentStorage as ProducerPersistentXmlFilePairStorage;
            var user = UserPersistentStorage as ProducerPersistentXmlFilePairStorage;
            LicenseDiagnosticLog.Current.StorageSnapshot("exit-before-statistics", "global", global?.FilePath);
            LicenseDiagnosticLog.Current.StorageSnapshot("exit-before-statistics", "user", user?.FilePath);
            SeoReleatedStatistics.Instance.NotifyProgrammFinished();
            LicenseDiagnosticLog.Current.StorageSnapshot("exit-after-statistics", "global", global?.FilePath);
            LicenseDiagnosticLog.Current.StorageSnapshot("exit-after-statistics", "user", user?.FilePath);

            // The exit token is cancelled before the first flush, so work observing IsExitingToken
            // can stop early.
            if (!IsExiting)
            {
                NotifyIsExiting();
            }

            if (global != null)
            {
                global.AsyncStore = false;
                global.Flush();
            }

            if (user != null)
            {
                user.AsyncStore = false;
                user.Flush();
            }

            LicenseDiagnosticLog.Current.StorageSnapshot("exit-after-first-flush", "global", global?.FilePath);
            LicenseDiagnosticLog.Current.StorageSnapshot("exit-after-first-flush", "user", user?.FilePath);
            NotifyIsExiting();
            // Thread pool, base configuration and temporary files are finished in this order,
            // between the two flushes.
            ThreadPoolManager.Instance.Finish(WaitFinishedInfo.None);
            RuntimeBaseConfiguration.Finish();
            TemporaryFileManager.Instance.Clear();

            if (global != null)
            {
                global.AsyncStore = false;
                global.Flush();
            }

            if (user != null)
            {
                user.AsyncStore = false;
                user.Flush();
            }

            LicenseDiagnosticLog.Current.StorageSnapshot("exit-after-final-flush", "global", global?.FilePath);
            LicenseDiagnosticLog.Current.StorageSnapshot("exit-after-final-flush", "user", user?.FilePath);
        }

        protected bool IsInitialized { get; private set; }

        public bool IsNonblockingGui { get; set; }

        /// <summary>
        /// Setting true also cancels the exit token; setting false afterwards does not undo that,
        /// because the token cannot be reset.
        /// </summary>
        public bool ForcedApplicationExit
        {
            get => _forcedApplicationExit;
            set
            {
                _forcedApplicationExit = value;
                if (value)
                {
                    NotifyIsExiting();
                }
            }
        }

        public bool IsExiting => _isExiting.IsCancellationRequested;

        public CancellationToken IsExitingToken => _isExiting.Token;

        public void NotifyIsExiting()
        {
            _isExiting.Cancel();
        }

        public bool IsRestarting { get; protected set; }

        /// <summary>
        /// Created on first access with this host as its environment, then cached in
        /// _runtimeBaseConfiguration.
        /// </summary>
        public RuntimeBaseConfiguration RuntimeBaseConfiguration =>
            _runtimeBaseConfiguration ?? (_runtimeBaseConfiguration = new RuntimeBaseConfiguration(this));

        /// <summary>
        /// Both folder interfaces, and the configuration path provider below, expose the same
        /// single manager.
        /// </summary>
        FolderStorageManager IPhpCheckEnvironment.FolderStorageManager => _folderStorageManager;

        FolderStorageManager IGlobalFolderEnvironment.FolderStorageManager => _folderStorageManager;

        FileInfo IConfigurationFilePathProvider.ExternalConfigurationFilePath => _folderStorageManager.ExternalConfigurationFilePath;

        string IPhpCheckEnvironment.HighLevelExpandParameters(string url)
        {
            return HighLevelExpandParameters(url);
        }

        string IPhpCheckEnvironment.GetOnlineCommandUrl(string command)
        {
            return GetOnlineCommandUrl(command);
        }

        /// <summary>
        /// Forces the lazy language initialization, then applies the chosen culture to the calling
        /// thread only; nothing is applied if no culture was resolved.
        /// </summary>
        public void ApplyCulture()
        {
            checkInitializeLanguage();

            if (_mainCulture != null)
            {
                CultureHelper.ApplyCultureToCurrentThread(_mainCulture);
            }
        }

        /// <summary>
        /// In link-capable mode, a non-negative ID is taken from a new GUID's string hash, stored
        /// with the exception and embedded in an app: URI that GetExceptionForStoredLinkID can
        /// resolve later. The message has trailing whitespace and dots removed before one dot is
        /// added, e.g. "Disk full.. " becomes "Disk full.", followed by a blank line and the link.
        /// </summary>
        public string GetFormattedMessagePlusHelpLink(Exception x, bool isAHrefCapable)
        {
            string link;
            if (isAHrefCapable)
            {
                var id = Math.Abs(Guid.NewGuid().ToString().GetHashCode());
                _exceptionLinkMap[id] = x;
                var uri = $"app:ShowExceptionContextMenu({id})";
                link = "<a href=\"" + uri + "\">" + "Weitere Infos" + "</a>.";
            }
            else
            {
                link = "Weitere Infos finden Sie auf www.vendor-homepage.example.";
            }

            return x?.Message.TrimEnd().TrimEnd('.') + "." + Environment.NewLine + Environment.NewLine + link;
        }

        /// <summary>
        /// Returns null for any ID that was never stored.
        /// </summary>
        public Exception GetExceptionForStoredLinkID(int id)
        {
            if (!_exceptionLinkMap.TryGetValue(id, out var ret))
            {
                return null;
            }

            return ret;
        }

        /// <summary>
        /// Raised through a weak event, so subscribers do not hold the host alive.
        /// </summary>
        protected void OnExceptionOccurred(ExceptionOccurredEventArgs args)
        {
            ExceptionOccurred.Raise(this, args);
        }

        /// <summary>
        /// Both handlers differ only in the scope label passed on for diagnostics.
        /// </summary>
        private static void GlobalPersistentStorageError(
            object? sender,
            PersistentPairStorageErrorEventArgs e)
        {
            doHandlePersistentStorageError(e, "global");
        }

        private static void UserPersistentStorageError(
            object? sender,
            PersistentPairStorageErrorEventArgs e)
        {
            doHandlePersistentStorageError(e, "user");
        }

        public IPersistentPairStorage GlobalPersistentStorage { get; private set; }

        public IPersistentPairStorage UserPersistentStorage { get; private set; }

        /// <summary>
        /// Retry counts up to and including 3 get a retry after two seconds; for example, count 3
        /// retries and count 4 stops with Exit and no delay. The outcome is written to the
        /// diagnostic log together with the count.
        /// </summary>
        private static void doHandlePersistentStorageError(PersistentPairStorageErrorEventArgs args, string scope)
        {
            if (args.RetryCount <= 3)
            {
                args.Result = CheckHandleExceptionResult.Retry;
                args.RetrySleepDelay = TimeSpan.FromSeconds(2);
            }
            else
            {
                args.Result = CheckHandleExceptionResult.Exit;
                args.RetrySleepDelay = TimeSpan.Zero;
            }

            LicenseDiagnosticLog.Current.Failure(
                "storage-error",
                scope,
                args.Exception,
                args.RetryCount,
                args.Result == CheckHandleExceptionResult.Retry ? "retry" : "ignore");
        }

        public bool GlobalSettingsFilePathExistsOnStartup { get; private set; }

        /// <summary>
        /// Reading this property triggers the language setup if it has not run yet.
        /// </summary>
        public string UsedUILanguage2
        {
            get
            {
                checkInitializeLanguage();

                return CultureHelper.GetSupportedLanguage2(_mainCulture);
            }
        }

        /// <summary>
        /// The flag is set before any work, so the setup runs at most once, is not retried if it
        /// throws, and a reentrant call during setup returns at once. Priority is: a command-line
        /// language of exactly two letters, then the first two letters of the "language" app
        /// setting (e.g. "de-CH" gives "de"), then the supported culture that best matches
        /// Application.CurrentCulture.
        /// </summary>
        private void checkInitializeLanguage()
        {
            if (!_isLanguageInitialized)
            {
                _isLanguageInitialized = true;
                LogAndTraceHelper.LogInfo("About to initialize languages.");
                CultureInfo cn = null;

                if (!string.IsNullOrEmpty(ProducerCommandLineInfo.Current.Language2) &&
                    ProducerCommandLineInfo.Current.Language2.Length == 2)
                {
                    cn = CultureHelper.GetSupportedUICultureFromTwoLetterIsoLanguageName(
                        ProducerCommandLineInfo.Current.Language2);
                }

                if (cn == null)
                {
                    var tmp = System.Configuration.ConfigurationManager.AppSettings["language"];
                    if (!string.IsNullOrEmpty(tmp) && tmp.Length >= 2)
                    {
                        cn = CultureHelper.GetSupportedUICultureFromTwoLetterIsoLanguageName(tmp.Substring(0, 2));
                    }
                }

                if (cn == null)
                {
                    cn = CultureHelper.GetMatchingCulture(CultureHelper.SupportedUICultures, Application.CurrentCulture);
                }

                CultureHelper.ApplyCultureToAllUIElements(cn);
                _mainCulture = cn;
            }
        }

        /// <summary>
        /// Pairs are URL-encoded and joined with '&amp;', then appended after '&amp;' or '?'
        /// depending on whether the URL already has a query. Any placeholder that remains is
        /// removed and trailing separators trimmed. For example, with no extra pairs,
        /// "D?Cmd=open&amp;{DefaultAppParams}" becomes "D?Cmd=open"; with a=1 and an already
        /// expanded "D?Cmd=open", it becomes "D?Cmd=open&amp;a=1".
        /// </summary>
        public virtual void ExecuteOnlineCommand(string command, IDictionary<string, string> additionalParameters = null)
        {
            var url = GetOnlineCommandUrl(command);

            if ((additionalParameters != null) && additionalParameters.Any())
            {
                var sb = new StringBuilder();

                foreach (var pair in additionalParameters)
                {
                    if (sb.Length > 0)
                    {
                        sb.Append('&');
                    }

                    sb.AppendFormat("{0}={1}", PathHelper.UrlEncode(pair.Key), PathHelper.UrlEncode(pair.Value));
                }

                url = url.TrimEnd('&', '?');
                var s = sb.ToString().TrimStart('&', '?');
                url = url + (url.Contains("?") ? "&" : "?") + s;
            }

            if (url.Contains("{DefaultAppParams}"))
            {
                url = url.Replace("{DefaultAppParams}", string.Empty);
            }

            url = url.TrimEnd('?', '&');

            ShellExecute(url);
        }

        /// <summary>
        /// The command is trimmed, and a null command yields an empty Cmd value; a null expansion
        /// result becomes an empty string, not null.
        /// </summary>
        public static string GetOnlineCommandUrl(string command)
        {
            return BackendHelper.ExpandBackendUrlPlaceholder("{DispatchUrl}?Cmd=" + command?.Trim() + "&{DefaultAppParams}")
                ?? string.Empty;
        }

        /// <summary>
        /// Abstract members below are the hooks each concrete host must implement; ShellExecute
        /// receives the finished URL from ExecuteOnlineCommand.
        /// </summary>
        public abstract string ExpandCommonUrlParameters(string url);

        public abstract DirectoryInfo GetAlternativeFolderPath(FolderStorageKind kind);

        public abstract void NotifyAboutException(Exception x);

        public abstract string HighLevelExpandParameters(string url);

        public abstract void ShellExecute(string url);

        /// <summary>
        /// Only the CurrentUserStorageBaseFolderPath macro is answered; any other name leaves the
        /// value unchanged. A nested call made while a resolution is in progress also returns
        /// without changing the value, instead of recursing.
        /// </summary>
        private void expandFilePathMacros(string macroName, ref string macroValueToReplaceWith)
        {
            if (!_insideResolveFilePathsMacros)
            {
                _insideResolveFilePathsMacros = true;
                try
                {
                    if (macroName == "CurrentUserStorageBaseFolderPath")
                    {
                        macroValueToReplaceWith = _folderStorageManager?.CurrentUserStorageBaseFolderPath?.FullName;
                    }
                }
                finally
                {
                    _insideResolveFilePathsMacros = false;
                }
            }
        }

        /// <summary>
        /// Set once by checkInitializeLanguage and read by ApplyCulture and UsedUILanguage2.
        /// </summary>
        private CultureInfo _mainCulture;

        private bool _isLanguageInitialized;

        [AllowNull, MaybeNull]
        private RuntimeBaseConfiguration _runtimeBaseConfiguration;

        private bool _forcedApplicationExit;

        /// <summary>
        /// Reentrancy guard for expandFilePathMacros, reset in its finally block.
        /// </summary>
        private bool _insideResolveFilePathsMacros;

        /// <summary>
        /// Called from InitializeInstance after both storages have been given
        /// ThreadPoolManager.Instance.
        /// </summary>
        protected abstract void InitializeThreadPool();
    }
}
