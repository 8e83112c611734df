/*
 * Runs a publishing connection test and by default records its outcome rather than throwing. Test
 * picks a path by protocol. For external applications, the send commands are run in order, each
 * with a freshly written temporary file. For other protocols, the engine is opened and, unless
 * only a quick test is asked for, a test file is sent and removed, the www address is resolved
 * through DNS and WebServerRequirementsTestController collects the server capabilities. Progress
 * goes to LogCentral, and every engine gets onLogging with the Cancelable as its user state, so
 * engine log events also check for cancellation.
 */
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Common.IO;
using Ralvenor.VoyagerLibrary.Logging;
using ZetaLongPaths;
using ZetaLongPaths.Native;
using NorvoFen.CommonInterfaces;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Properties;
using NorvoFen.LegacyRuntimeBusinessLogic.Publishing.Requirements.Testing;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PublishingSettings;
using SyvaZa.Runtime.Main;
using SyvaZa.Runtime.Protocols.Base;
using NorvoFen.LegacyRuntimeBase.Sys;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Publishing.Testing
{
	public class ConnectionTestController
	{



		readonly IRuntimeBusinessLogicHost _host;
		readonly WebPublishingServer _publishingServer;
		readonly IWebRequestAbstractor _webRequestAbstractor;
		readonly IWwwAddressHolder _wwwAddressHolder;



		public ConnectionTestController(IRuntimeBusinessLogicHost host, WebPublishingServer publishingServer, IWwwAddressHolder wwwAddressHolder,
			                            IWebRequestAbstractor webRequestAbstractor)
		{
			_host = host;
			_publishingServer = publishingServer;
			_wwwAddressHolder = wwwAddressHolder;
			_webRequestAbstractor = webRequestAbstractor;


		}

		/// <summary>
		/// Set to the exception caught by Test; nothing here clears it on a later call.
		/// </summary>
		public Exception FailedError
		{
			get;
			private set;
		}

		/// <summary>
		/// Only assigned by a full normal-protocol test that gets past the DNS check; otherwise it
		/// keeps its previous value, null on a new instance.
		/// </summary>
		public WebServerAvailableCapabilities AvailableServerCapabilities
		{
			get;
			private set;
		}

		/// <summary>
		/// Every exception from either path is logged and kept in FailedError; it reaches the
		/// caller only when allowThrow is true, so by default callers must inspect FailedError.
		/// </summary>
		public void Test(Cancelable cancelable, bool quickTestOnly = false, bool allowThrow = false)
		{
			try
			{
				if (_publishingServer.WebPublishingProtocol == WebPublishingProtocolType.ExternalApplication)
				{
					doTestRunExternal(cancelable, quickTestOnly);
				}
				else
				{
					doTestRunNormal(cancelable, quickTestOnly);
				}
			}
			catch (Exception ex)
			{
				LogCentral.Current.LogError(ex);

				FailedError = ex;
				if (allowThrow)
				{
					throw;
				}
			}
		}

		void doTestRunExternal(Cancelable cancelable, bool quickTestOnly)
		{
			LogCentral.Current.LogInfo(Resources.SR_WSPConnectionTestPage_StartingPublishingTestExternalApplication);
			LogCentral.Current.LogInfo("-----");
			LogCentral.Current.LogInfo(string.Empty);
			LogCentral.Current.LogInfo(Resources.SR_WSPConnectionTestPage_TryingExecuteExternalApplicationWithParameters);

			foreach (ExternalProcessStartConfigurationExt extCfg in _publishingServer.ExternalProcessStartConfigurations)
			{
				// The first configuration whose command is neither send-file nor send-folder ends
				// the whole method, so later configurations are not tested and no success is
				// logged.
				if (extCfg.CommandType != ExternalProcessCommandType.SendFileCommand &&
					extCfg.CommandType != ExternalProcessCommandType.SendFolderCommand)
				{
					return;
				}

				BasePublishingEngine publishingEngine;
				string fileName;
				try
				{
					LogCentral.Current.LogInfo(string.Empty);
					LogCentral.Current.LogInfo(string.Format(Resources.SR_WSPConnectionTestPage_PublishingApplicationXCommandTypeY, extCfg.ProgramFilePath, extCfg.CommandType));
					LogCentral.Current.LogInfo(string.Format(Resources.SR_WSPConnectionTestPage_UsingWorkingDirectoyX, extCfg.ProgramStartFolder));
					LogCentral.Current.LogInfo(string.Empty);
					LogCentral.Current.LogInfo(string.Format(Resources.SR_WSPConnectionTestPage_ConfiguringWithCommandParamX, extCfg.ProgramArguments));

					// A new engine is built and opened for each configuration; a failure here
					// propagates to Test after the closing separator is logged.
					PublishingEngineConfigFactory cfgFactory = new PublishingEngineConfigFactory(_publishingServer, null);
					publishingEngine = cfgFactory.GetConfiguredPublishingEngine();

					// Passing the Cancelable as user state lets onLogging check for cancellation
					// on each engine log event.
					publishingEngine.LoggingUserState = cancelable;
					publishingEngine.Logging += onLogging;
					publishingEngine.Open(new OpenInformation());

					LogCentral.Current.LogInfo(string.Empty);
					LogCentral.Current.LogInfo(Resources.SR_WSPConnectionTestPage_PublishingEngineSuccessfullyConfigured);
				}
				finally
				{
					LogCentral.Current.LogInfo("-----");
					LogCentral.Current.LogInfo(string.Empty);
				}

				LogCentral.Current.LogInfo("-----");
				LogCentral.Current.LogInfo(Resources.SR_WSPConnectionTestPage_AboutToExecuteApplication);
				// Pauses three seconds between announcing the run and starting it; the pause
				// itself cannot be cancelled.
				Thread.Sleep(3000);

				// create file first:
				try
				{
					// we create a temp folder in the temp folder
					// so we can delete it after the test FTP.
					// the process can be killed and we might
					// leave junk behind.

					ZlpDirectoryInfo tempFolder = new ZlpDirectoryInfo(ZlpPathHelper.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()));
					tempFolder.Create();

					// A GUID name with the .zp12-publish-test extension; only the name is kept in
					// fileName for the final message asking the user to look for it on the server.
					ZlpFileInfo tempFile = new ZlpFileInfo(ZlpPathHelper.Combine(tempFolder.FullName, Guid.NewGuid() + ".zp12-publish-test"));

					fileName = tempFile.Name;

					try
					{
						// Opened through a native handle with CreateAlways and shared read access,
						// so any existing file of that name is overwritten.
						using (FileStream fs = new FileStream(ZlpIOHelper.CreateFileHandle(tempFile.FullName, CreationDisposition.CreateAlways, ZetaLongPaths.Native.FileAccess.GenericWrite, ZetaLongPaths.Native.FileShare.Read), System.IO.FileAccess.Write))
						{
							using (StreamWriter sw = new StreamWriter(fs, Encoding.UTF8))
							{
								sw.WriteLine("NorvoFen connection test file.");
								sw.WriteLine(DateTime.Now);
							}
						}

						if (extCfg.CommandType == ExternalProcessCommandType.SendFileCommand)
						{
							// Send-file commands upload just this one file, while send-folder
							// commands below upload the whole temporary folder, which holds only
							// that file.
							SendFileInformation sendFileInformation = new SendFileInformation {LocalRootFolderPath = tempFolder.FullName};
							sendFileInformation.Files.Add(new SingleSendFileInformation
								{
									LocalFilePath = tempFile.FullName,
									RemoteFolderPath = _publishingServer.ServerFolder
								});
							publishingEngine.SendFile(sendFileInformation);
						}

						if (extCfg.CommandType == ExternalProcessCommandType.SendFolderCommand)
						{
							SendFolderInformation sendFolderInformation = new SendFolderInformation {LocalRootFolderPath = tempFolder.FullName};
							sendFolderInformation.Folders.Add(new SingleSendFolderInformation
								{
									LocalFolderPath = tempFolder.FullName,
									RemoteFolderPath = _publishingServer.ServerFolder
								});
							publishingEngine.SendFolder(sendFolderInformation);
						}

						LogCentral.Current.LogInfo(Resources.SR_WSPConnectionTestPage_SuccessfullyExecutedApplication);
					}
					finally
					{
						// Both deletes run whether or not sending succeeded; the file goes first
						// so the folder is empty when it is removed.
						ZlpSafeFileOperations.SafeDeleteFile(tempFile.FullName);
						ZlpSafeFileOperations.SafeDeleteDirectory(tempFolder.FullName);
					}
				}
				finally
				{
					LogCentral.Current.LogInfo("-----");
					LogCentral.Current.LogInfo(string.Empty);
				}


				LogCentral.Current.LogInfo(Resources.SR_WSPConnectionTestPage_ExternalTestSUCCEEDED);
				LogCentral.Current.LogInfo(string.Empty);
				LogCentral.Current.LogInfo(string.Format(Resources.SR_WSPConnectionTestPage_PleaseCheckForTestFile, fileName));
			}



		}

		void doTestRunNormal(Cancelable cancelable, bool quickTestOnly)
		{
			LogCentral.Current.LogInfo(Resources.SR_WSPConnectionTestPage_StartingConnectionTest);
			LogCentral.Current.LogInfo(string.Empty);


			LogCentral.Current.LogInfo(string.Empty);
			LogCentral.Current.LogInfo("-----");
			LogCentral.Current.LogInfo(Resources.Str_FtpTestForm_TryingToEstablishConnection);

			BasePublishingEngine publishingEngine;
			PublishingEngineConfigFactory cfgFactory = new PublishingEngineConfigFactory(_publishingServer, null);
			try
			{
				LogCentral.Current.LogInfo(string.Format(Resources.SR_WSPConnectionTestPage_PublishingServerIsX, _publishingServer.ServerName));


				publishingEngine = cfgFactory.GetConfiguredPublishingEngine();
				publishingEngine.LoggingUserState = cancelable;
				publishingEngine.Logging += onLogging;
				publishingEngine.Open(new OpenInformation());

				LogCentral.Current.LogInfo(Resources.SR_WSPConnectionTestPage_ConnectionEstablishedSuccessfully);
			}
			finally
			{
				LogCentral.Current.LogInfo("-----");
			}

			// A quick test stops after opening the connection, so no file is sent, DNS is not
			// checked and AvailableServerCapabilities is not assigned.
			if (!quickTestOnly)
			{
				// send test file
				LogCentral.Current.LogInfo(Resources.SR_WSPConnectionTestPage_AboutToSendTestFile);


				// The temporary file holds a fixed line plus the current time and is removed from
				// the server right after the upload.
				using (ZetaTemporaryFileCreator tempFile = new ZetaTemporaryFileCreator(Guid.NewGuid() + ".zp12-publish-test", string.Format("NorvoFen connection test file.{0}{1}", Environment.NewLine, DateTime.Now)))
				{
					// send file
					SendFileInformation sendFileInformation = new SendFileInformation();
					sendFileInformation.Files.Add(new SingleSendFileInformation
						{
							LocalFilePath = tempFile.FilePath,
							RemoteFolderPath = _publishingServer.ServerFolder
						});
					publishingEngine.SendFile(sendFileInformation);

					// remove file
					RemoveFileInformation removeFileInformation = new RemoveFileInformation();
					removeFileInformation.RemoteFilePaths.Add(ZlpPathHelper.CombineVirtual(_publishingServer.ServerFolder, ZlpPathHelper.GetFileNameFromFilePath(tempFile.FilePath)));
					publishingEngine.RemoveFile(removeFileInformation);


					// check dns, if arbitrary
					doCheckDns();




					// test command execution, maybe test PHP
					WebServerRequirementsTestController webServerRequirementsTestController = new WebServerRequirementsTestController(_host, _publishingServer, _wwwAddressHolder, _webRequestAbstractor);
					// Runs after the DNS check, so an invalid or unresolvable www address throws
					// before capabilities are gathered; the same open engine and server folder are
					// reused for the PHP probe.
					AvailableServerCapabilities = webServerRequirementsTestController.Test(_publishingServer.ServerFolder, publishingEngine, cancelable);




					LogCentral.Current.LogInfo(Resources.SR_WSPConnectionTestPage_SuccessfullySentTestFile);
				}
			}
			LogCentral.Current.LogInfo(Resources.SR_WSPConnectionTestPage_ConnectionTestSUCCEEDED);
		}


		void doCheckDns()
		{
			// Producer hosting skips the address check entirely.
			if (_publishingServer.WebPublishingProtocol != WebPublishingProtocolType.ProducerHosting)
			{
				string url = _wwwAddressHolder.WwwAddress;
				if (ProducerUrlHelper.IsValidUrl(url))
				{
					Uri uri = new Uri(url);
					string host = uri.DnsSafeHost;

					try
					{
						IdnMapping mapping = new IdnMapping();
						// IdnMapping turns a Unicode host into its ASCII form before lookup; a
						// failure in either conversion or resolution becomes the NoSuchHost error
						// with the original as inner exception.
						string asciiHost = mapping.GetAscii(host);
						Dns.GetHostEntry(asciiHost);
					}
					catch (Exception ex)
					{
						throw new Exception(string.Format(Resources.NoSuchHost, host), ex);
					}
				}
				else if (string.IsNullOrEmpty(url))
				{
					// A null or empty address gets its own message; any other invalid address is
					// reported with its text.
					throw new Exception(Resources.EmptyWwwAddress);
				}
				else
				{
					throw new Exception(string.Format(Resources.NoValidWwwAddress, url));
				}
			}
		}

		/// <summary>
		/// Static handler shared by every engine; it reads the Cancelable from the event's user
		/// state.
		/// </summary>
		static void onLogging(object sender, LoggingEventArgs args)
		{
			// Checked first, so cancelling stops the engine's current operation the next time it
			// logs, even for messages filtered out below.
			CancelHelper.CheckThrowCancel(args.UserState as Cancelable);

			// Verbose and Debug messages are dropped; the rest are logged with a marker for their
			// direction.
			if (args.Level != LoggingLevel.Verbose && args.Level != LoggingLevel.Debug)
			{
				string prefix;
				switch (args.Direction)
				{
					case LoggingEventArgs.DirectionType.FromClient:
						{
							prefix = "[S]";
							break;
						}
					case LoggingEventArgs.DirectionType.FromServer:
						{
							prefix = "[R]";
							break;
						}
					case LoggingEventArgs.DirectionType.Informative:
						{
							prefix = "[I]";
							break;
						}
					case LoggingEventArgs.DirectionType.Other:
						{
							prefix = "[O]";
							break;
						}

					// Directions not listed above are logged with [?] instead of failing.
					default:
						{
							prefix = "[?]";
							break;
						}
				}
				LogCentral.Current.LogInfo(string.Format("{0} {1}", prefix, args.Message));
			}
		}


	}
}
