/*
 * Acts as the process-wide host of the upgrader. It is a lazily created singleton that sets up
 * exception hooks, logging, skins, a lifetime key-value storage and WinForms defaults once, and
 * routes unhandled UI-thread and AppDomain exceptions into one handler. The handler sorts
 * exceptions by type: some are dropped, some shown in a warning box, some end the process,
 * cancellations are rethrown, and the rest are logged and shown in the error dialog. IsExiting and
 * ForcedApplicationExit are the shared state that make the handler only log once shutdown has
 * begun. CoreInitialize has to run first, since it installs the event hooks.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using ZetaLongPaths;
using Ralvenor.VoyagerLibrary.Logging;
using Ralvenor.VoyagerLibrary.Tools.Storage;
using Ralvenor.VoyagerLibrary.WinForms.Common;
using NorvoFen.BackendRuntime.Helper;
using NorvoFen.RuntimeBase.App;
using NorvoFen.RuntimeBase.Configuration;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.RuntimeBusinessLogic.Gui;
using NorvoFen.RuntimeBusinessLogic.Webbing.Locking;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Cloud;
using SolsaRel.Skinning;
using SolsaRel.Specialized.MessageBox;
using Trace = System.Diagnostics.Trace;

namespace NorvoFen.Upgrading.MainConverter.App
{
	/// <summary>
	/// Das Herz des Upgrades.
	/// </summary>
	internal sealed class MainHost
	{
		private MainHost()
		{
			// intentionally left blank
		}

		/// <summary>
		/// Lazy&lt;T&gt; in its default mode is thread-safe, so concurrent first calls to Instance
		/// still build a single MainHost through the private constructor.
		/// </summary>
		private static readonly Lazy<MainHost> HostInstance = new Lazy<MainHost>(() => new MainHost());

		/// <summary>
		/// Gibt die Log-Dateien für quasi alle Mandanten zurück.
		/// </summary>
		public static string[] GetLogFiles()
		{
			// Logs are looked for in "mibevia-logs" next to the running assembly, not in a
			// per-user folder.
			string logDirectory = ZlpPathHelper.Combine(ZlpPathHelper.GetDirectoryPathNameFromFilePath(Assembly.GetExecutingAssembly().Location), "mibevia-logs");
			// A missing log folder yields an empty array instead of an error; otherwise each file
			// found with the "*.*" pattern is returned as a full path.
			if (ZlpIOHelper.DirectoryExists(logDirectory))
			{
				var files = ZlpIOHelper.GetFiles(logDirectory, "*.*");
				return files.Select(@file => @file.FullName).ToArray();
			}

			return new string[0];
		}

		public static string GetOnlineCommandUrl(string command)
		{
			// The doubled braces escape String.Format, so {DispatchUrl} and {DefaultAppParams}
			// survive as placeholders for the backend helper to expand. For example, command "
			// status " becomes "{DispatchUrl}?Cmd=status&{DefaultAppParams}" before expansion.
			string result = BackendHelper.ExpandBackendUrlPlaceholder(String.Format("{{DispatchUrl}}?Cmd={0}&{{DefaultAppParams}}", command.Trim()));
			return result;
		}

		/// <summary>
		/// Singleton-Instanzeigenschaft.
		/// </summary>
		public static MainHost Instance
		{
			get { return HostInstance.Value; }
		}

		private bool _initialized;
		private bool _forcedApplicationExit = false;

		/// <summary>
		/// Initialisiert den Core dieser Host-Klasse.
		/// </summary>
		public void CoreInitialize(bool fromClientLibrary)
		{
			// Repeated calls do nothing. The flag is set before any work, so a call that fails
			// midway is not repeated by a later call.
			if (_initialized)
			{
				return;
			}
			_initialized = true;

			// Config-Datei zuweisen für LogCentral
			BindExceptions(fromClientLibrary);
			// Exception hooks are bound before logging is configured. The config-path handler is
			// attached before ConfigureLogging runs and points at the executing assembly's path
			// with ".config" appended.
			LogCentral.FindConfigurationFilePath += sender => Assembly.GetExecutingAssembly().Location + ".config";
			LogCentral.Current.ConfigureLogging();

			SkinHelper.InitializeAll();

			if (!fromClientLibrary)
			{
				// Thread naming and the visual-style calls below run only when fromClientLibrary
				// is false.
				Thread.CurrentThread.Name = String.Format("{0} upgrader main thread", RuntimeBaseConfiguration.ApplicationTitle);
			}

			// Because the guard above lets this run once, the storage lives for the rest of the
			// process.
			ApplicationLifetimeStorage = new PersistentInMemoryPairStorage();

			if (!fromClientLibrary)
			{
				// WinForms requires SetCompatibleTextRenderingDefault to be called before the
				// first window is created; otherwise it throws InvalidOperationException.
				Application.EnableVisualStyles();
				Application.SetCompatibleTextRenderingDefault(false);
			}
		}

		public void CoreShutDown()
		{
			// IsExiting is set first, so exceptions raised while the loop below pumps messages are
			// only logged by the handler. Each of the three rounds processes queued window
			// messages, yields the thread and forces a garbage collection.
			IsExiting = true;

			for (int i = 0; i < 3; i++)
			{
				Application.DoEvents();
				Thread.Sleep(0);
				GC.Collect();
			}
		}

		/// <summary>
		/// Ablage, die nur während der App existiert.
		/// </summary>
		public IPersistentPairStorage ApplicationLifetimeStorage { get; private set; }

		/// <summary>
		/// The parameter receives fromClientLibrary. When it is true, the unhandled exception mode
		/// is left untouched, since SetUnhandledExceptionMode throws once controls exist in the
		/// process.
		/// </summary>
		private void BindExceptions(bool again)
		{
			Application.ThreadException += (sender, args) => doHandleException(args.Exception);

			if (!again)
			{
				Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
			}

			// ExceptionObject need not be an Exception; in that case the handler receives null.
			AppDomain.CurrentDomain.UnhandledException += (sender, args) => doHandleException(args.ExceptionObject as Exception);

		}

		private void doHandleException(Exception e)
		{
			// After IsExiting is set by CoreShutDown, by ForcedApplicationExit or by the error
			// dialog's Abort, every exception is only logged.
			if (IsExiting)
			{
				LogCentral.Current.LogError("Exception during application exit occurred. Ignoring.", e);
				return;
			}

			if (ForcedApplicationExit)
			{
				LogCentral.Current.LogError("Exception during forced application exit occurred. Ignoring.", e);
				return;
			}

			SilentException silent = null;

			bool shouldReWrap;
			// Exactly one branch runs. Each branch except the rethrow sets shouldReWrap, which
			// decides whether the exception is logged and shown in the error dialog below.
			// ObjectDisposedException is dropped with no log or message.
			if (e is ObjectDisposedException)
			{
				shouldReWrap = false;
			}
			else if (e is SilentException)
			{
				shouldReWrap = false;
				// A silent exception shows nothing; its action runs at the very end of the
				// handler.
				silent = (SilentException)e;
			}
			else if (e is ValidationException)
			{
				// Validation, permission, lock and cloud "restored site not found" exceptions each
				// show their message in a warning box and go no further.
				MyMessageBox.MessageBoxShow(new MyMessageBoxInformation
				                            	{
													Owner = GetIntelligentActiveForm(),
				                            		Text = e.Message,
				                            		Caption = RuntimeBaseConfiguration.ApplicationTitle,
				                            		Buttons = MessageBoxButtons.OK,
				                            		Icon = MessageBoxIcon.Warning
				                            	});
				shouldReWrap = false;
			}
			else if (e is PermissionException)
			{
				MyMessageBox.MessageBoxShow(new MyMessageBoxInformation
				                            {
				                            	Owner = GetIntelligentActiveForm(),
				                            	Text = e.Message,
				                            	Caption = RuntimeBaseConfiguration.ApplicationTitle,
				                            	Buttons = MessageBoxButtons.OK,
				                            	Icon = MessageBoxIcon.Warning
				                            });
				shouldReWrap = false;
			}
			else if (e is LockException)
			{
				MyMessageBox.MessageBoxShow(new MyMessageBoxInformation
				                            {
				                            	Owner = GetIntelligentActiveForm(),
				                            	Text = e.Message,
				                            	Caption = RuntimeBaseConfiguration.ApplicationTitle,
				                            	Buttons = MessageBoxButtons.OK,
				                            	Icon = MessageBoxIcon.Warning
				                            });
				shouldReWrap = false;
			}
			else if (e is CloudException 
					 && ((CloudException)e).Type == CloudException.ExceptionType.RESTORED_SITE_NOT_FOUND_ON_CLOUD)
			{
				MyMessageBox.MessageBoxShow(new MyMessageBoxInformation
				                            {
				                            	Owner = GetIntelligentActiveForm(),
				                            	Text = e.Message,
				                            	Caption = RuntimeBaseConfiguration.ApplicationTitle,
				                            	Buttons = MessageBoxButtons.OK,
				                            	Icon = MessageBoxIcon.Warning
				                            });
				shouldReWrap = false;
			}
			else if (e is ExitApplicationException)
			{
				LogCentral.Current.LogInfo("Exiting application.", e);
				// An ExitApplicationException is logged as info and then terminates the current
				// process at once.
				Process.GetCurrentProcess().Kill();
				Application.Exit();
				shouldReWrap = false;
			}
			else if (MessageExceptionBoxHelper.IsMessageBoxPossible(e))
			{
				MessageBoxIcon icon;
				MessageBoxButtons buttons;
				string text;
				MessageExceptionBoxHelper.ExtractMessageBoxInfos(e, out icon, out buttons);
				text = e.Message;
				MyMessageBox.MessageBoxShow(new MyMessageBoxInformation
				                            {
				                            	Owner = GetIntelligentActiveForm(),
				                            	Text = text,
				                            	Caption = RuntimeBaseConfiguration.ApplicationTitle,
				                            	Buttons = buttons,
				                            	Icon = icon
				                            });
				shouldReWrap = false;
			}
			else if (e is OperationCanceledException)
			{
				// Cancellation is rethrown from inside the handler instead of being displayed.
				throw e;
			}
			else
			{
				// The remaining exceptions go to the error dialog, with one exception for storage
				// errors. A PersistentPairStorageException whose inner exception is
				// UnauthorizedAccessException is only logged as a warning.
				if (e is DBConcurrencyException)
				{
					LogCentral.Current.LogWarn("DBConcurrencyException occurred.", e);
					shouldReWrap = true;
				}
				else if (e is PersistentPairStorageException)
				{
					LogCentral.Current.LogWarn("PersistentPairStorageException occurred.", e);
					if (e.InnerException == null)
					{
						shouldReWrap = true;
					}
					else
					{
						shouldReWrap = !(e.InnerException is System.UnauthorizedAccessException);
					}
				}
				else
				{
					shouldReWrap = true;
				}
			}

			if (shouldReWrap && !IsExiting)
			{
				Trace.TraceError("Exception occurred: {0}, {1}", e.Message, e.StackTrace);
				LogCentral.Current.LogError("Exception occurred.", e);
				// A background-processing wrapper is unwrapped one level, so the dialog shows the
				// inner cause, while the log above still records the wrapper.
				if (e is NorvoFen.RuntimeGui.Progress.BackgroundProcessingException && e.InnerException != null)
				{
					e = e.InnerException;
				}
				try
				{
					Form mainForm = GetIntelligentActiveForm();
					// The dialog is scheduled through the active form's AsyncInvoke, and the owner
					// is looked up again when the dialog opens.
					mainForm.AsyncInvoke(new MethodInvoker(() =>
					                                       	{
					                                       		using (var errorForm = new ErrorHandling.ErrorForm(e))
					                                       		{
					                                       			DialogResult dialogResult = errorForm.ShowDialog(GetIntelligentActiveForm());
					                                       			// Abort marks the host as exiting before killing the
					                                       			// process, so exceptions raised during teardown are
					                                       			// only logged.
					                                       			if (dialogResult == DialogResult.Abort)
					                                       			{
					                                       				Instance.IsExiting = true;
					                                       				Process.GetCurrentProcess().Kill();
					                                       				Application.Exit();
					                                       				return;
					                                       			}
					                                       		}
					                                       	}));
				}
				catch (Exception innerException)
				{
					// If scheduling the dialog throws, the fallback shows the original exception's
					// message, cleaned by the helper, in a stop box.
					LogCentral.Current.LogError("Exception occurred during exception handling.", innerException);
					MyMessageBox.MessageBoxShow(new MyMessageBoxInformation
					                            {
				                            		Owner = GetIntelligentActiveForm(),
					                            	Text = NorvoFen.RuntimeBase.Sys.ExceptionHelper.CleanupSoapExceptionMessage(e),
					                            	Caption = RuntimeBaseConfiguration.ApplicationTitle,
					                            	Buttons = MessageBoxButtons.OK,
					                            	Icon = MessageBoxIcon.Stop
					                            });
				}
			}

			// This runs after all other handling. A silent exception reaches it having skipped
			// every display branch above.
			if (silent != null)
			{
				silent.PerformAction();
			}
		}

		/// <summary>
		/// Liefert die aktuelle vordere, relevante Form.
		/// </summary>
		/// <returns>The form.</returns>
		public static Form GetIntelligentActiveForm()
		{
			// Form.ActiveForm is null when no form of this application is active, so callers may
			// receive a null owner.
			return Form.ActiveForm;
		}

		/// <summary>
		/// Ob gerade die App exiting.
		/// Ist also 100% gleichbedeutend mit Application.Exit geaufen ist.
		/// Ist ne Hilfsvariable.
		/// </summary>
		public bool IsExiting { get; set; }

		/// <summary>
		/// Ob das Programm sofort gekillt wurde.
		/// Diese Property so gesetzt werden, dass in einem ordentlich verlaufenden unhandled-Exception-Fall
		/// keine Danebengriffs erzeugt werden, wie z.B. danach folgende Exception-Behandlungen, die u.U. blöd sind.
		/// </summary>
		public bool ForcedApplicationExit
		{
			get { return _forcedApplicationExit; }
			set
			{
				_forcedApplicationExit = value;
				// Setting true also sets IsExiting. Setting false leaves IsExiting unchanged, so
				// the handler stays quiet once shutdown has started.
				if (value)
				{
					IsExiting = true;
				}
			}
		}

		public static void ApplyCulture()
		{
			// Both formatting and UI resources are set to German for the calling thread only;
			// other threads keep their own culture.
			Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
			Thread.CurrentThread.CurrentUICulture = new CultureInfo("de-DE");
		}

		public void NotifyAboutException(Exception exception)
		{
			doHandleException(exception);
		}
	}
}
