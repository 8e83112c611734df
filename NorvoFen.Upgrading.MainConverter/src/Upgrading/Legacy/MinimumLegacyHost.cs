/*
 * Serves as a windowless, non-interactive host for the legacy runtime business logic, so upgrades
 * can run without a user present. One lazily created instance is initialized once. Initialization
 * sets up the logging configuration lookup, a fresh SQL cache manager, and ADO.NET update error
 * handlers that log and can overwrite the update status. No message box is ever shown: each call
 * returns the result of its default button. Logging and exception reports go to LogCentral, with
 * licensing and concurrency exceptions downgraded and cancellations rethrown.
 */
using System;
using System.Data;
using System.Windows.Forms;
using NorvoFen.CommonInterfaces;
using NorvoFen.LegacyRuntimeBase.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts;
using NorvoFen.LegacyRuntimeBusinessLogic.Gui;
using NorvoFen.LicensingV12;
using NorvoFen.LicensingV125;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Logging;
using Ralvenor.VoyagerLibrary.Data.Common;
using NorvoFen.Upgrading.MainConverter.Upgrading.Main;
using NET = System.Net;
using libdatacachemgr = Ralvenor.VoyagerLibrary.Data.Caching;
using ZlpIOHelper = ZetaLongPaths.ZlpIOHelper;
using ZlpPathHelper = ZetaLongPaths.ZlpPathHelper;
using ZlpDirectoryInfo = ZetaLongPaths.ZlpDirectoryInfo;

// ReSharper disable LocalizableElement
namespace NorvoFen.Upgrading.MainConverter.Upgrading.Legacy
{
	internal sealed class MinimumLegacyHost : RuntimeBusinessLogicHost, IMessageBoxProvider, IGuiServices, ILogTarget, IExceptionHandler
	{
		/// <summary>
		/// Created in InitializeInstance. Its handlers log update failures and may replace the row
		/// update status.
		/// </summary>
		private AdoNetUpdaterInformation _dataUpdaterInfo;
		/// <summary>
		/// Created on first access to LayoutManager, not during initialization.
		/// </summary>
		private LayoutManager _layoutManager;
		/// <summary>
		/// Replaced with a new instance by each ClearSqlCacheManager call, which InitializeInstance
		/// makes before it starts scavenging.
		/// </summary>
		private libdatacachemgr.DataCacheManager _sqlCacheManager;

		/// <summary>
		/// Lazy&lt;T&gt; with the default thread-safety mode runs this factory at most once, so
		/// InitializeInstance runs once even if Current is first read from several threads at the
		/// same time.
		/// </summary>
		private static readonly Lazy<MinimumLegacyHost> MyCurrent = new Lazy<MinimumLegacyHost>(delegate
		{
			var host = new MinimumLegacyHost();
			host.InitializeInstance();
			return host;
		});

		public override ZlpDirectoryInfo OverridePackagingBaseFolderPath
		{
			get
			{
				var result = FolderStorageHelper.LegacyPackagingBaseFolderPath;
				return result;
			}
		}

		/// <summary>
		/// Zero means there is no main window to act as owner.
		/// </summary>
		public override IntPtr MainFormHandle
		{
			get
			{
				return IntPtr.Zero;
			}
		}

		public static MinimumLegacyHost Current
		{
			get
			{
				var result = MyCurrent.Value;
				return result;
			}
		}

		public override libdatacachemgr.DataCacheManager SqlCacheManager
		{
			get
			{
				return this._sqlCacheManager;
			}
		}

		public override LayoutManager LayoutManager
		{
			get
			{
				// The resolve handler is attached only when the manager is created, so it is
				// registered once per manager.
				if (this._layoutManager == null)
				{
					this._layoutManager = new LayoutManager(this);
					this._layoutManager.ResolveEditorType += layoutManager_ResolveEditorType;
				}
				return this._layoutManager;
			}
		}

		private static string applicationBaseName
		{
			get
			{
				return ZlpPathHelper.GetFileNameWithoutExtension(RuntimeBaseHost.EntryAssemblyLocation);
			}
		}

		/// <summary>
		/// A plain stored flag that is not read anywhere in this host.
		/// </summary>
		public override bool PauseAllIdleProcessing { get; set; }

		public override string PreviewWebServerBaseUrl
		{
			get
			{
				return "http://127.0.0.1:12345/edit";
			}
		}

		public override string PreviewWebServerGetFileUrl
		{
			get
			{
				return "http://127.0.0.1:12345/_getlocalfile";
			}
		}

		public override string OutputPreviewWebServerBaseUrl
		{
			get
			{
				return "http://127.0.0.1:12345/preview";
			}
		}

		public override string PreviewWebServerInlineEditingBaseUrl
		{
			get
			{
				return "/_inline-editing";
			}
		}

		/// <summary>
		/// Exceptions are logged, never displayed.
		/// </summary>
		void IExceptionHandler.ShowException(Exception exception)
		{
			LogCentral.Current.LogError(exception);
		}

		IExceptionHandler IGuiServices.ExceptionHandler
		{
			get
			{
				return this;
			}
		}

		/// <summary>
		/// Does nothing, so callers that poll for a stop request simply continue.
		/// </summary>
		void IGuiServices.CheckAsyncStopProcessing()
		{
		}

		public void Log(string text)
		{
			LogCentral.Current.LogInfo(text);
		}

		public void LogWarning(string text)
		{
			LogCentral.Current.LogWarn(text);
		}

		public void LogError(string text)
		{
			LogCentral.Current.LogError(text);
		}

		/// <summary>
		/// The level argument is ignored. Each ILogTarget method maps to one fixed LogCentral
		/// severity, so this one always logs as info.
		/// </summary>
		void ILogTarget.Log(NorvoFen.CommonInterfaces.LogLevel level, string text)
		{
			LogCentral.Current.LogInfo(text);
		}

		void ILogTarget.LogError(NorvoFen.CommonInterfaces.LogLevel level, string text)
		{
			LogCentral.Current.LogError(text);
		}

		void ILogTarget.LogWarning(NorvoFen.CommonInterfaces.LogLevel level, string text)
		{
			LogCentral.Current.LogWarn(text);
		}

		void ILogTarget.WriteLogToFile()
		{
		}

		/// <summary>
		/// Ignored on purpose, since this host has no break behaviour to switch.
		/// </summary>
		bool ILogTarget.AutoBreak
		{
			set { /*noop*/ }
		}

		/// <summary>
		/// Log calls go straight to the log, so no previous message is kept here.
		/// </summary>
		string ILogTarget.GetPrevLogMessage(NorvoFen.CommonInterfaces.LogLevel level)
		{
			return null;
		}

		/// <summary>
		/// No dialog appears. The first button is treated as the default, so YesNo returns Yes and
		/// OKCancel returns OK.
		/// </summary>
		public DialogResult MessageBoxShow(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
		{
			var result = CalculateMessageBoxDialogResult(buttons, MessageBoxDefaultButton.Button1);
			return result;
		}

		public DialogResult MessageBoxShow(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
		{
			var result = CalculateMessageBoxDialogResult(buttons, defaultButton);
			return result;
		}

		public override void HideSplash()
		{
		}

		public override void NotifyAboutException(Exception x, IWin32Window hint)
		{
			doHandleException(x);
		}

		public override void ShellExecute(string url)
		{
			throw new NotImplementedException("ShellExecute is unavailable in the Scheduler Host.");
		}

		public override string HighLevelExpandParameters(string url)
		{
			var result = ExpandCommonUrlParameters(url);
			return result;
		}

		/// <summary>
		/// Every editor type request is resolved as a plain string with no editor or converter,
		/// since this host never edits layouts interactively.
		/// </summary>
		private static void layoutManager_ResolveEditorType(object sender, ResolveEditorTypeEventArgs e)
		{
			e.Type = typeof(string);
			e.EditorType = null;
			e.TypeConverter = null;
		}

		/// <summary>
		/// The base initialization runs first, so the configuration read below is accessed after
		/// it.
		/// </summary>
		protected override void InitializeInstance()
		{
			base.InitializeInstance();
			base.IsNonblockingGui = true;
			// The logging configuration sits next to the entry assembly. For example, App.exe
			// gives App.exe.logging.config.
			LogCentral.FindConfigurationFilePath += delegate
			{
				string result = RuntimeBaseHost.EntryAssemblyLocation + ".logging.config";
				return result;
			};
			// This must come before StartScavenge at the end, because SqlCacheManager returns this
			// field and it is null until set here.
			ClearSqlCacheManager();
			this._dataUpdaterInfo = new AdoNetUpdaterInformation(base.RuntimeBaseConfiguration.SqlContinueUpdateOnError);
			this._dataUpdaterInfo.UpdateErrorOccurred += delegate(object sender, UpdateErrorOccurredEventArgs args)
			{
				LogCentral.Current.LogError(string.Format("UpdateError occurred: {0} errors. Error texts follow.", args.Errors.Length));
				int counter = 0;
				// Numbering starts at one. With three errors the lines read 1/3, 2/3, 3/3.
				foreach (var error in args.Errors)
				{
					LogCentral.Current.LogError(string.Format("UpdateError {0}/{1}: {2}.", counter + 1, args.Errors.Length, error));
					counter++;
				}
			};
			this._dataUpdaterInfo.RowUpdatingErrorOccurs += delegate(object sender, RowUpdatingErrorOccursEventArgs args)
			{
				LogCentral.Current.LogError(string.Format("RowUpdatingErrorOccurs occurred. Update status is '{0}'.", args.UpdateStatus));
				// The status is rewritten only when the configuration asks for it. Otherwise the
				// original status is kept and only logged.
				if (this.RuntimeBaseConfiguration.RowUpdatedZeroRecordsAffectedChangeStatus)
				{
					var statusToSet = this.RuntimeBaseConfiguration.RowUpdatedZeroRecordsAffectedUpdateStatusToSet;
					LogCentral.Current.LogError(string.Format("Setting Update status now to '{0}'.", statusToSet));
					args.UpdateStatus = statusToSet;
				}
			};
			// Same handling as the row-updating handler above, but for the event raised after the
			// update.
			this._dataUpdaterInfo.RowUpdatedErrorOccurred += delegate(object sender, RowUpdatedErrorOccurredEventArgs args)
			{
				LogCentral.Current.LogError(string.Format("RowUpdatedZeroRecordsAffected occurred. Update status is '{0}'.", args.UpdateStatus));
				if (this.RuntimeBaseConfiguration.RowUpdatedZeroRecordsAffectedChangeStatus)
				{
					var statusToSet = this.RuntimeBaseConfiguration.RowUpdatedZeroRecordsAffectedUpdateStatusToSet;
					LogCentral.Current.LogError(string.Format("Setting Update status now to '{0}'.", statusToSet));
					args.UpdateStatus = statusToSet;
				}
			};
			SqlCacheManager.StartScavenge();
		}

		public override void ShowPdfManual()
		{
		}

		public override NET.IWebProxy GetProxy()
		{
			var result = NET.WebRequest.GetSystemWebProxy();
			return result;
		}

		public override void ClearSqlCacheManager()
		{
			// The previous manager, if any, is dropped and a new one is initialized with default
			// configuration.
			this._sqlCacheManager = new libdatacachemgr.DataCacheManager();
			this._sqlCacheManager.Initialize(new libdatacachemgr.DataCacheManagerConfiguration());
		}

		public override void ClearAppCacheManager()
		{
			// noop intended
		}

		public override string ExpandCommonUrlParameters(string url)
		{
			var result = LogCentral.ExpandFilePathMacros(url);
			return result;
		}

		/// <summary>
		/// Licensing exceptions are logged as info and DBConcurrencyException as a warning, and
		/// both are then swallowed. OperationCanceledException is rethrown so cancellation reaches
		/// the caller. Anything else is written to the console and logged as an error.
		/// </summary>
		private static void doHandleException(Exception e)
		{
			if (e is LicensingException)
			{
				LogCentral.Current.LogInfo("Ignoring licensing exception.", e);
				return;
			}
			if (e is OperationCanceledException) throw e;
			if (e is DBConcurrencyException)
			{
				LogCentral.Current.LogWarn("DBConcurrencyException occurred.", e);
				return;
			}
			Console.WriteLine("Exception occurred:");
			Console.WriteLine(e.Message);
			LogCentral.Current.LogError("Exception occurred during exception handling.", e);
		}

		private static void currentDomainUnhandledException(object sender, UnhandledExceptionEventArgs e)
		{
			doHandleException(e.ExceptionObject as Exception);
		}

		private static void applicationThreadException(object sender, System.Threading.ThreadExceptionEventArgs e)
		{
			doHandleException(e.Exception);
		}

		/// <summary>
		/// Returns the result the default button would give, with no user input. For example,
		/// YesNoCancel with Button3 gives Cancel. A default button that does not exist for the set
		/// falls back to the last choice, such as No for YesNo. Unlisted button sets give OK.
		/// </summary>
		private static DialogResult CalculateMessageBoxDialogResult(MessageBoxButtons buttons, MessageBoxDefaultButton defaultButton)
		{
			switch (buttons)
			{
				case MessageBoxButtons.AbortRetryIgnore:
					switch (defaultButton)
					{
						case MessageBoxDefaultButton.Button1:
							return DialogResult.Abort;
						case MessageBoxDefaultButton.Button2:
							return DialogResult.Retry;
						case MessageBoxDefaultButton.Button3:
							return DialogResult.Ignore;
						// Only this set falls back to its first choice rather than its last.
						default:
							return DialogResult.Abort;
					}
				case MessageBoxButtons.OK:
					return DialogResult.OK;
				case MessageBoxButtons.OKCancel:
					switch (defaultButton)
					{
						case MessageBoxDefaultButton.Button1:
							return DialogResult.OK;
						case MessageBoxDefaultButton.Button2:
							return DialogResult.Cancel;
						case MessageBoxDefaultButton.Button3:
							return DialogResult.Cancel;
						default:
							return DialogResult.Cancel;
					}
				case MessageBoxButtons.RetryCancel:
					switch (defaultButton)
					{
						case MessageBoxDefaultButton.Button1:
							return DialogResult.Retry;
						case MessageBoxDefaultButton.Button2:
							return DialogResult.Cancel;
						case MessageBoxDefaultButton.Button3:
							return DialogResult.Cancel;
						default:
							return DialogResult.Cancel;
					}
				case MessageBoxButtons.YesNo:
					switch (defaultButton)
					{
						case MessageBoxDefaultButton.Button1:
							return DialogResult.Yes;
						case MessageBoxDefaultButton.Button2:
							return DialogResult.No;
						case MessageBoxDefaultButton.Button3:
							return DialogResult.No;
						default:
							return DialogResult.No;
					}
				case MessageBoxButtons.YesNoCancel:
					switch (defaultButton)
					{
						case MessageBoxDefaultButton.Button1:
							return DialogResult.Yes;
						case MessageBoxDefaultButton.Button2:
							return DialogResult.No;
						case MessageBoxDefaultButton.Button3:
							return DialogResult.Cancel;
						default:
							return DialogResult.Cancel;
					}
				default:
					return DialogResult.OK;
			}
		}
	}
}
