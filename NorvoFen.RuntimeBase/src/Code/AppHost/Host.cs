using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Web;
using System.Windows.Forms;

using Zeta.EnterpriseLibrary.Common;
using Zeta.EnterpriseLibrary.Common.IO;
using Zeta.EnterpriseLibrary.Data;
using Zeta.EnterpriseLibrary.Data.Caching;
using Zeta.EnterpriseLibrary.Data.Common;
using Zeta.EnterpriseLibrary.Logging;
using Zeta.EnterpriseLibrary.Tools;
using Zeta.EnterpriseLibrary.Tools.Storage;
using Zeta.EnterpriseLibrary.Windows;
using Zeta.EnterpriseLibrary.Windows.Persistance;

using NorvoFen.BackendRuntime.Code;	// for BackendHelper
using NorvoFen.RuntimeBase.Code;
using NorvoFen.RuntimeBase.Code.App;
using NorvoFen.RuntimeBase.Code.Caching;
using NorvoFen.RuntimeBase.Code.Collections;
using NorvoFen.RuntimeBase.Code.Data;
using NorvoFen.RuntimeBase.Code.Sys;
using NorvoFen.RuntimeBase.Code.ThreadPooling;
using NorvoFen.PlugInConnector;

namespace NorvoFen.RuntimeBase.Code.AppHost
{
	public abstract class Host
	{
		public abstract void ShellExecute(string url);
		public abstract string HighLevelExpandParameters(string url);
		public abstract string ReadHtmlResourceFile(string fileNameOrRelativePath);
		public abstract void HideSplash();
		public abstract void NotifyAboutException(Exception x);

		public abstract DirectoryInfo CurrentUserStorageBaseFolderPath
		{
			get;
		}

		public abstract FileInfo ExternalConfigurationFilePath
		{
			get;
		}

		public abstract IWebProxy HttpProxy
		{
			get;
		}

		public abstract IPersistentPairStorage GlobalPersistentStorage
		{
			get;
		}

		public abstract IPersistentPairStorage UserPersistentStorage
		{
			get;
		}

		public abstract DirectoryInfo ApplicationResourcesFolder
		{
			get;
		}

		public abstract DirectoryInfo ApplicationPlugInsFolder
		{
			get;
		}

		public abstract DirectoryInfo LanguageDependentApplicationResourcesFolder
		{
			get;
		}

		public abstract string CommonUrlParameters
		{
			get;
		}

		public abstract IPlugInHost PlugInHost
		{
			get;
			set;
		}

		public abstract AdoNetUpdaterInformation DataUpdaterInfo
		{
			get;
		}

		#region Aufbau

		public abstract DataCacheManager CacheManager { get; }

		protected Host()
		{
			_isDesktopInstallation = ConvertHelper.ToBoolean(ConfigurationManager.AppSettings["isDesktopVersion"], false);
			_isManufacturerInstallation = ConvertHelper.ToBoolean(ConfigurationManager.AppSettings["isManufacturerInstallation"], false);

			_isWindowsVistaCompatibilityMode = ConvertHelper.ToBoolean(ConfigurationManager.AppSettings["isWindowsVistaCompatibilityMode"], false);

			bool disableWindowsVistaCompatibilityMode = ConvertHelper.ToBoolean(ConfigurationManager.AppSettings["disableWindowsVistaCompatibilityMode"], false);
			if (disableWindowsVistaCompatibilityMode == true)	// overwrite if given and not applicable to OS
			{
				_isWindowsVistaCompatibilityMode = false;
			}

			if ((_isWindowsVistaCompatibilityMode == false)
				&& (disableWindowsVistaCompatibilityMode == false))
			{
				Trace.Write(string.Format("Automatically turning on Vista compatibility mode, because of detected OS version '{0}'.", Environment.OSVersion.Version));
				_isWindowsVistaCompatibilityMode = true;
			}
		}
		#endregion
		#region Help

		private enum HtmlHelpCommand : uint
		{
			HH_DISPLAY_TOPIC = 0x0000,
		}

		public void ExecuteHelp(Form form, string additionalUnique)
		{
			/* get form name */
			string strTopic;
			strTopic = form.GetType().FullName;

			if (string.IsNullOrEmpty(additionalUnique) == false)
			{
				strTopic += "." + additionalUnique;
			}

			/* start help */
			ShowHelpTopic(strTopic);
		}

		public void ExecuteHelp(Form form)
		{
			ExecuteHelp(form, null);
		}

		protected virtual void ShowHelpTopic(string topic)
		{
			string programFolderPath
				= PathHelper.SplitPath(Assembly.GetEntryAssembly().Location).DriveOrShareAndDirectory;

			string helpFile = PathHelper.Combine(programFolderPath, string.Format("producer_{0}.chm", UsedUILanguage3));
			if (File.Exists(helpFile) == false)
			{
				throw new ApplicationException(string.Format(Properties.Resources.Str_Host_HelpFileDoesNotExist, helpFile));
			}
			if (string.IsNullOrEmpty(topic) == false)
			{
				string urlSegment = string.Format("::Build/html_{0}/", UsedUILanguage3);
				helpFile = helpFile + urlSegment + topic + ".html";
			}

			if (Form.ActiveForm != null)
			{
				HtmlHelp(Form.ActiveForm.Handle, helpFile, (uint)HtmlHelpCommand.HH_DISPLAY_TOPIC, 0);
			}
		}

		#region File Related

		/* hhctrl.ocx needed for call */
		[DllImportAttribute("hhctrl.ocx", SetLastError = true)]
		private static extern IntPtr HtmlHelp(IntPtr hWndCaller, string helpFile, uint command, Int32 data);

		#endregion

		#endregion
		#region Exception Handling

		/// <summary>Returns a URL to the online help exception page. The returned URL is prepared to call the web server with the given information. 
		/// Note that the <see cref="Exception.InnerException"/>s will <b>not</b> be inspected and no wrapping <see cref="Exception"/> will be created. The full information lies within the given exception.
		/// </summary>
		/// <param name="x"></param>
		/// <returns>The formatted URL.</returns>
		public string GetExceptionHelpUrl(Exception x)
		{
			string url = GetOnlineCommandUrl("ErrorHelp&{ExceptionParams}");
			url = url.Replace("{ExceptionParams}", GetExceptionUrlParameters(x));
			url = url.Replace("{DefaultAppParams}", CommonUrlParameters);
			return url;
		}

		private static string GetExceptionUrlParameters(Exception exception)
		{
			StringObjectDictionary dict = new StringObjectDictionary();
			dict["Error.X"] = exception.GetType().FullName;
			dict["Error.Xmsg"] = exception.Message;
			dict["Error.StackTrace"] = exception.StackTrace;

			string parameters = string.Empty;
			foreach (string key in dict.Keys)
			{
				if (string.IsNullOrEmpty(parameters) == false)
				{
					parameters += "&";
				}
				parameters += key + "=" + ProducerPathHelper.UrlEncode(ConvertHelper.ToString(dict[key]), PathHelper.UrlEncoding.Utf8AsDefault, Encoding.Default);
			}

			return parameters;
		}

		// exception links are no longer persisted across instances (files). So we reset on every application start
		private readonly Dictionary<int, Exception> _exceptionLinkMap = new Dictionary<int, Exception>();
		/// <exclude/>
		/// <overloads>Returns a link for the given exception information (if ltherwise not shown). This method should mainly be used in context of informing the user about a certain exception.</overloads>
		public Exception GetExceptionForStoredLinkID(int id)
		{
			Exception exception;
			if (_exceptionLinkMap.TryGetValue(id, out exception))
			{
				return exception;
			}
			return null;
		}

		/// <exclude/>
		/// <overloads>Returns the 'Message' message of the given exception passed within a pair of &lt;a ...&gt; &lt;/a&gt; tags which call the 'ShowExceptionContextMenu' method.</overloads>
		public string GetFormattedMessagePlusHelpLink(Exception x, bool isAHrefCapable)
		{
			string href;
			if (isAHrefCapable)
			{
				int linkId = Math.Abs(Guid.NewGuid().ToString().GetHashCode());
				_exceptionLinkMap[linkId] = x;
				string link = string.Format(@"app:ShowExceptionContextMenu({0})", linkId);
				href = string.Format("<a href=\"{0}\">{1}</a>.", link, Properties.Resources.Str_Host_ShowMoreInformation);
			}
			else
			{
				href = string.Format(Properties.Resources.Str_Host_ShowMoreInformation2);
			}

			string message = x.Message.TrimEnd().TrimEnd('.') + ".";
			return message + Environment.NewLine + Environment.NewLine + href;
		}

		#endregion
		#region Online Commands

		/// <exclude/>
		/// <overloads>Starts the given command at the associated server.</overloads>
		/// <param name="command">The command to start at the server. Note that the command string <b>will not</b> be verified - e.g. not supported commands can be started even if no support for them is coded.</param>
		public virtual void ExecuteOnlineCommand(string command)
		{
			ShellExecute(GetOnlineCommandUrl(command));
		}

		/// <exclude/>
		/// <overloads>Returns a URL to start the given online command at the assocrited server.</overloads>
		/// <devdoc>
		/// 	<para>This URL can be given to other APIs that need URL formatted strings - e.g. a standard web browser</para>
		/// </devdoc>
		public string GetOnlineCommandUrl(string command)
		{
			string url = string.Format("{0}?Cmd={1}&{{DefaultAppParams}}", BackendHelper.DispatchUrl, command.Trim());
			return url;
		}
		#endregion
		#region Statics

		protected static Host current
		{
			get
			{
				Host context = null;

				if (_current != null)
				{
					context = _current;
				}

				if (context == null)
				{
					if (HttpContext.Current != null)
					{
						context = GetFromHttpContext(HttpContext.Current);
					}
				}

				if (context == null)
				{
					context = GetFromTls();
				}

				return context;
			}
			set
			{
				if (HttpContext.Current != null)
				{
					if (StoreWebHostInHttpApplication == true)
					{
						HttpContext.Current.Application["Host.current"] = value;
					}
					else
					{
						HttpContext.Current.Session["Host.current"] = value;
					}
				}
				else
				{
					_current = value;
				}
			}
		}

		public static Host Current
		{
			get { return current; }
		}

		public static bool StoreWebHostInHttpApplication
		{
			get
			{
				return ConvertHelper.ToBoolean(ConfigurationManager.AppSettings["storeWebHostInHttpApplication"]);
			}
		}
		#endregion
		#region Fields, Properties

		private readonly object _thisLock = new object();

		private ThreadPoolManager _threadPoolManager;

		private static volatile Host _current;
		private static readonly object _tlsLock = new object();

		private string _imageAssetExternEditorCommandLine;
		private string _htmlTextExternEditorCommandLine;
		private string _textExternEditorCommandLine;

		#region First

		private bool _isFirstStart;
		public bool IsFirstStart
		{
			get { return _isFirstStart; }
		}

		private bool _isFirstStartAtNewVersion;

		public bool IsFirstStartAtNewVersion
		{
			get { return _isFirstStartAtNewVersion; }
		}
		#endregion
		#region Installation state

		private readonly bool _isDesktopInstallation;
		public bool IsDesktopInstallation
		{
			get { return _isDesktopInstallation; }
		}

		private readonly bool _isManufacturerInstallation;
		public bool IsManufacturerInstallation
		{
			get { return _isManufacturerInstallation; }
		}
		#endregion
		#region System compatibility

		private readonly bool _isWindowsVistaCompatibilityMode;
		public bool IsWindowsVistaCompatibilityMode
		{
			get { return _isWindowsVistaCompatibilityMode; }
		}

		#endregion
		#region External Tools

		public string ImageAssetExternEditorCommandLine
		{
			get { return _imageAssetExternEditorCommandLine; }
			set
			{
				_imageAssetExternEditorCommandLine = value;
				saveSettings();
			}
		}

		public string HtmlTextExternEditorCommandLine
		{
			get { return _htmlTextExternEditorCommandLine; }
			set
			{
				_htmlTextExternEditorCommandLine = value;
				saveSettings();
			}
		}

		public string TextExternEditorCommandLine
		{
			get { return _textExternEditorCommandLine; }
			set
			{
				_textExternEditorCommandLine = value;
				saveSettings();
			}
		}
		#endregion
		#region System Language & Configured Language

		/// <exclude/>
		/// <overloads>Returns the actually used UI language (which may be different than the operating systems one - e.g. the configured one) as three 
		/// letter string - according to the ISO 639-2 three letter abbreivation standard. This language is an element of <see cref="AbstractApplication.SupportedUILanguages3"/>.</overloads>
		public string UsedUILanguage3
		{
			get { return NorvoFen.RuntimeBase.Code.Sys.CultureHelper.GetSupportedLanguage3(Application.CurrentCulture); }
		}

		/// <exclude/>
		/// <overloads>Returns the actually used UI language (which may be different than the operating systems one - e.g. the configured one) as two
		/// letter string - according to the ISO 639-1 two letter abbreivation standard. This language is an element of <see cref="AbstractApplication.SupportedUILanguages2"/>.</overloads>
		public string UsedUILanguage2
		{
			get { return UsedUILanguage3.Substring(0, 2); }
		}

		private static void initializeLanguage()
		{
			LogCentral.Current.LogInfo(string.Format("About to initialize languages."));
			CultureInfo currentCulture = null;

			/* use language from command line if it's valid */
			if ((string.IsNullOrEmpty(ProducerCommandLineInfo.Current.Language3) == false)
				&& (ProducerCommandLineInfo.Current.Language3.Length == 3))
			{
				currentCulture = CultureHelper.GetSupportedUICultureFromThreeLetterWindowsLanguageName(ProducerCommandLineInfo.Current.Language3);
			}

			/* use language from configuration file if it's valid */
			if (currentCulture == null)
			{
				string languageStr = ConfigurationManager.AppSettings["language"];
				if ((string.IsNullOrEmpty(languageStr) == false)
					&& (languageStr.Length == 3))
				{
					currentCulture = CultureHelper.GetSupportedUICultureFromThreeLetterWindowsLanguageName(languageStr);
				}
			}

			/* use system UI culture if a supported translation is available */
			if (currentCulture == null)
			{
				currentCulture = CultureHelper.GetMatchingCulture(CultureHelper.SupportedUICultures, Application.CurrentCulture);
			}

			/* set culture to used at the application */
			CultureHelper.ApplyCultureToAllUIElements(currentCulture);
		}

		#endregion
		#region General

		public IntPtr MainFormHandle
		{
			get;
			protected set;
		}

		private NorvoFen.RuntimeBase.Code.Caching.ApplicationCacheManager _cacheManager;
		public NorvoFen.RuntimeBase.Code.Caching.ApplicationCacheManager ApplicationCacheManager
		{
			get { return _cacheManager; }
			private set { _cacheManager = value; }
		}

		public static void SafeUnregisterCache(IActivatableCache cache)
		{
			Host host = Current;
			if (host != null)
			{
				NorvoFen.RuntimeBase.Code.Caching.ApplicationCacheManager cacheManager = host.ApplicationCacheManager;
				if (cacheManager != null)
				{
					cacheManager.UnregisterCache(cache);
				}
			}
		}

		/// <summary>The build version of the application, taken from the entry assembly.</summary>
		/// <overloads>Returns the build version of the application.</overloads>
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

		private DateTime? _applicationBuildDate;

		public DateTime ApplicationBuildDate
		{
			get
			{
				if (_applicationBuildDate == null)
				{
					if (string.IsNullOrEmpty(EntryAssemblyLocation))
					{
						_applicationBuildDate = DateTime.Now;
					}
					else
					{
						FileInfo fileInfo = new FileInfo(EntryAssemblyLocation);
						_applicationBuildDate = new DateTime?(fileInfo.LastWriteTime);
					}
				}
				return _applicationBuildDate.Value;
			}
		}

		public string ApplicationBuildFlavour
		{
			get
			{
				string result;

#if DEBUG
				result = "DEBUG";
#else
				result = "RELEASE";
#endif

				return result;
			}
		}

		private Version _applicationBuildVersion;

		/// <summary>The application build version of this application. Similar to <see cref="Assembly.GetName">Assembly.GetName().Version</see>. 
		/// But the later one returns the version of the currently executing assembly which can be a different than the main application assembly/entry point assembly.</summary>
		/// <overloads>Returns the application build version of this application.</overloads>
		public static Version EntryAssemblyVersion
		{
			get
			{
				Assembly assembly = Assembly.GetEntryAssembly();
				if (assembly != null)
				{
					return assembly.GetName().Version;
				}
				else
				{
					return new Version();
				}
			}
		}

		/// <summary>The full file path to the assembly which contains the application's "Main" method.</summary>
		/// <overloads>Returns the full file path to the assembly which contains the application's "Main" method.</overloads>
		public static string EntryAssemblyLocation
		{
			get
			{
				Assembly assembly = Assembly.GetEntryAssembly();
				if (assembly != null)
				{
					return assembly.Location;
				}
				else
				{
					return null;
				}
			}
		}

		/// <summary>The full file path to the assembly which is the scope of this call.</summary>
		/// <overloads>Returns the full file path to the assembly which is the scope of this call.</overloads>
		public static string CallingAssemblyLocation
		{
			get
			{
				Assembly assembly = Assembly.GetCallingAssembly();
				if (assembly != null)
				{
					return assembly.Location;
				}
				else
				{
					return null;
				}
			}
		}

		/// <summary>The full file path to the assembly which contains the currently executing code.</summary>
		/// <overloads>Returns the full file path to the assembly which contains the currently executing code.</overloads>
		public static string ExecutingAssemblyLocation
		{
			get
			{
				Assembly assembly = Assembly.GetExecutingAssembly();
				if (assembly != null)
				{
					return assembly.Location;
				}
				else
				{
					return null;
				}
			}
		}

		private bool _forcedApplicationExit = false;
		public bool ForcedApplicationExit
		{
			get
			{
				bool result;
				lock (_thisLock)
				{
					result = _forcedApplicationExit;
				}
				return result;
			}
			set
			{
				lock (_thisLock)
				{
					_forcedApplicationExit = value;
				}
			}
		}

		#endregion
		#region Exception Handling

		public event ExceptionOccuredEventHandler ExceptionOccured;

		#endregion
		#endregion
		#region Application Functionality Independent Parts

		/// <exclude/>
		/// <overloads>Initializes this application instance: restores the persisted settings, initializes the language and creates the cache manager.</overloads>
		protected virtual void InitializeInstance()
		{
			/* restore from persistance */
			_isFirstStart = Convert.ToBoolean(PersistanceHelper.RestoreValue("FirstStart", true));
			string firstStartAtVersion = PersistanceHelper.RestoreValue("FirstStartAtVersion") as string;
			Version prevVersion;
			if (string.IsNullOrEmpty(firstStartAtVersion))
			{
				prevVersion = new Version();
			}
			else
			{
				prevVersion = new Version(firstStartAtVersion);
			}
			_isFirstStartAtNewVersion = (prevVersion < EntryAssemblyVersion);
			_imageAssetExternEditorCommandLine = Convert.ToString(PersistanceHelper.RestoreValue("ImageAssetExternEditorCommandLine"));
			_htmlTextExternEditorCommandLine = Convert.ToString(PersistanceHelper.RestoreValue("HtmlTextExternEditorCommandLine"));
			_textExternEditorCommandLine = Convert.ToString(PersistanceHelper.RestoreValue("TextExternEditorCommandLine"));

			/* start functionality */
			initializeLanguage();
			ApplicationCacheManager = new NorvoFen.RuntimeBase.Code.Caching.ApplicationCacheManager();
			IsInitialized = true;
		}

		public bool IsInitialized
		{
			get;
			private set;
		}

		/// <exclude/>
		/// <overloads>This method is used to stop all NOT-application specific stuff - e.g. saving the settings, finishing the thread pool and the configuration.</overloads>
		protected virtual void ExitInstance()
		{
			/* stop application functionality */
			saveSettings();
			ThreadPoolManager.Finish();
			RuntimeBaseConfiguration.Current.Finish();
		}

		protected virtual ThreadPoolManager CreateThreadPoolManager()
		{
			ThreadPoolManager retval;
			retval = new ThreadPoolManager(this);
			return retval;
		}

		#region Tls & Context
		public static Host GetFromHttpContext(HttpContext context)
		{
			if (StoreWebHostInHttpApplication == true)
			{
				return (HttpContext.Current.Application["Host.current"] as Host);
			}
			else
			{
				return (HttpContext.Current.Session["Host.current"] as Host);
			}
		}

		public static Host GetFromTls()
		{
			Host context;
			lock (_tlsLock)
			{
				context = (Thread.GetData(Thread.GetNamedDataSlot("Host")) as Host);
			}
			return context;
		}

		public static void SetToTls(Host host)
		{
			lock (_tlsLock)
			{
				Thread.SetData(Thread.GetNamedDataSlot("Host"), host);
			}
		}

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

		#endregion
		#region Exception Handling

		/// <exclude/>
		/// <overloads>Raises the <see cref="ExceptionOccured"/> event.</overloads>
		protected virtual void OnExceptionOccured(ExceptionOccuredEventArgs args)
		{
			if (ExceptionOccured != null)
			{
				ExceptionOccured(this, args);
			}
		}
		#endregion
		#region Persistance Helper

		private void saveSettings()
		{
			PersistanceHelper.SaveValue("FirstStart", false);
			PersistanceHelper.SaveValue("FirstStartAtVersion", EntryAssemblyVersion.ToString());
			PersistanceHelper.SaveValue("ImageAssetExternEditorCommandLine", _imageAssetExternEditorCommandLine);
			PersistanceHelper.SaveValue("HtmlTextExternEditorCommandLine", _htmlTextExternEditorCommandLine);
			PersistanceHelper.SaveValue("TextExternEditorCommandLine", _textExternEditorCommandLine);
		}

		#endregion
	}
}
