// ReSharper disable LocalizableElement
namespace NorvoFen.RuntimeBusinessLogic.Publishing.Testing
{
using System.Globalization;
using System.Net;
using Ralvenor.VoyagerLibrary.Common.IO;
using Ralvenor.VoyagerLibrary.Logging;
using Common;
using CommonInterfaces;
using FolderStorages;
using Properties;
using Requirements;
using ZetaShortPaths;
using Webbing.Projects;
using Webbing.PublishingSettings;
using Sys = RuntimeBase.Sys;
using SyvaZa.Runtime.Configuration;
using SyvaZa.Runtime.Main;
using SyvaZa.Runtime.Protocols.Base;
using SyvaZa.Runtime.Protocols.SftpProtocol;

/// <summary>
/// Tests a publishing server connection. It opens an engine and can then upload and delete a test
/// file, check the WWW address by DNS and test web server requirements.
/// </summary>
public sealed class ConnectionTestController
{
    public ConnectionTestController(
        IGlobalFolderEnvironment globalFolderEnvironment,
        WebPublishingServer publishingServer,
        IWwwAddressHolder wwwAddressHolder,
        IWebRequestAbstractor webRequestAbstractor)
    {
        this.publishingServer = publishingServer;
        this.wwwAddressHolder = wwwAddressHolder;
        this.webRequestAbstractor = webRequestAbstractor;
        this._globalFolderEnvironment = globalFolderEnvironment;
    }

    /// <summary>
    /// Set only when a test run fails; a later successful run leaves an earlier error in place.
    /// </summary>
    public Exception? FailedError { get; private set;}

    /// <summary>
    /// Every exception, including cancellation, is logged and stored in FailedError. It is rethrown
    /// only when allowThrow is true, so by default callers must inspect FailedError to learn of a
    /// failure.
    /// </summary>
    public async Task TestAsync(
            Cancelable cancelable,
            bool quickTestOnly = false,
            bool allowThrow = false,
            CancellationToken cancellationToken = default)
    {
        try
        {
            await doTestRunNormalAsync(cancelable, quickTestOnly, cancellationToken).ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            LogAndTraceHelper.LogError(ex);
            FailedError = ex;
            if (allowThrow)
            {
                throw;
            }
        }
    }

    /// <summary>
    /// Opening the engine always runs; the upload, DNS and requirements checks run only when
    /// quickTestOnly is false. The engine is disposed in the outer finally, whether the test
    /// succeeds or fails.
    /// </summary>
    private async Task doTestRunNormalAsync(Cancelable cancelable, bool quickTestOnly, CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();

        LogAndTraceHelper.LogInfo(Resources.SR_WSPConnectionTestPage_StartingConnectionTest);
        LogAndTraceHelper.LogInfo(string.Empty);
        LogAndTraceHelper.LogInfo(string.Empty);

        LogAndTraceHelper.LogInfo("-----");
        LogAndTraceHelper.LogInfo(Resources.Str_FtpTestForm_TryingToEstablishConnection);

        BasePublishingEngine? publishingEngine = null;
        try
        {
            var configFactory = new PublishingEngineConfigFactory(this.publishingServer, this.wwwAddressHolder, eventSink: null);
            try
            {
                LogAndTraceHelper.LogInfo(string.Format(
                    Resources.SR_WSPConnectionTestPage_PublishingServerIsX,
                    this.publishingServer.ServerName));

                publishingEngine = configFactory.GetConfiguredPublishingEngine();
                // The cancelable object rides along as the logging user state, so onLogging can
                // stop the test from inside every engine log event.
                publishingEngine.LoggingUserState = cancelable;
                publishingEngine.Logging += onLogging;

                var openInformation = new OpenInformation();
                await publishingEngine.OpenAsync(openInformation, cancellationToken).ConfigureAwait(false);
                LogAndTraceHelper.LogInfo(Resources.SR_WSPConnectionTestPage_ConnectionEstablishedSuccessfully);
            }
            finally
            {
                // The separator is written whether opening succeeded or threw.
                LogAndTraceHelper.LogInfo("-----");
            }

            if (!quickTestOnly)
            {
                LogAndTraceHelper.LogInfo(Resources.SR_WSPConnectionTestPage_AboutToSendTestFile);

                var appVersion = AppVersion.AppVersionInfo.Version.ToString(2);

                // With using var, the local temporary file is deleted when the enclosing if block
                // ends, after all remote checks.
                using var tfc = new ZetaTemporaryFileCreator(
                    $"{Guid.NewGuid():N}-zp{appVersion}-publish-test",
                    $"NorvoFen connection test file.{Environment.NewLine}"
                        + $"{DateTime.Now}");

                // Upload single file…
                {
                    var sendFileInformation = new SendFileInformation();
                    sendFileInformation.Files.Add(new SingleSendFileInformation()
                                                      {
                                                          LocalFilePath =
                                                              tfc.FilePath,
                                                          RemoteFolderPath =
                                                              this.publishingServer.ServerFolder
                                                      });

                    await publishingEngine.SendFileAsync(sendFileInformation, cancellationToken).ConfigureAwait(false);

                    var removeFileInformation = new RemoveFileInformation();
                    // The remote path is rebuilt from the server folder and the local file name,
                    // so the file just uploaded is the one removed.
                    removeFileInformation.RemoteFilePaths.Add(
                        ZspPathHelper.CombineVirtual(
                            this.publishingServer.ServerFolder,
                            ZspPathHelper.GetFileNameFromFilePath(tfc.FilePath)));
                    await publishingEngine.RemoveFileAsync(removeFileInformation, cancellationToken).ConfigureAwait(false);
                }

                doCheckDns();

                var webServerRequirements = new WebServerRequirementsTestController(
                    this.publishingServer,
                    this.wwwAddressHolder,
                    this.webRequestAbstractor);

                // Reuses the already opened engine for the web server requirements test.
                await webServerRequirements.TestAsync(
                    this.publishingServer.ServerFolder,
                    publishingEngine,
                    cancelable,
                    cancellationToken).ConfigureAwait(false);

                LogAndTraceHelper.LogInfo(Resources.SR_WSPConnectionTestPage_SuccessfullySentTestFile);
            }

            LogAndTraceHelper.LogInfo(Resources.SR_WSPConnectionTestPage_ConnectionTestSUCCEEDED);
        }
        finally
        {
            if (publishingEngine != null)
            {
                await publishingEngine.DisposeAsync().ConfigureAwait(false);
            }
        }
    }

    /// <summary>
    /// ProducerHosting skips the check. A syntactically valid URL must resolve, otherwise
    /// NoSuchHost is thrown. An empty address throws EmptyWwwAddress. Any other address gets a
    /// lenient lookup: success only logs a warning, and failure throws NoValidWwwAddress. Example:
    /// a bare host name without a scheme may fail the syntax check but still resolve.
    /// </summary>
    private void doCheckDns()
    {
        // Der WWW-Pfad spielt nur bei Producer Hosting eine Rolle - das
        // muss hier nicht geprüft werden und wäre daher auch kontraproduktiv,
        // wenn, ja wenn im Web-Projekt halt explizit via Eigenschaften eingestellt
        // ist, dass keine Inhalte auf dem Zielserver veröffentlicht werden müssen.
        bool ProducerHostingWithNoWwwAddress =
            this.publishingServer?.WebPublishingProtocol == WebPublishingProtocolType.ProducerHosting;

        if (!ProducerHostingWithNoWwwAddress)
        {
            string? wwwAddress = this.wwwAddressHolder.WwwAddress;
            if (Sys.ProducerUrlHelper.IsValidUrl(wwwAddress ))
            {
                coreCheckDns(wwwAddress, true);
            }
            else
            {
                if (String.IsNullOrEmpty(wwwAddress))
                {
                    throw new ZpRuntimeBusinessLogicException(
                        Resources.EmptyWwwAddress);
                }

                // URL-Syntax-Check ist zu „schwach“, ggf. gibt’s eine gültige URL (ohne
                // http- oder sonstiges Protokoll zu Beginn):
                if (coreCheckDns(wwwAddress, false))
                {
                    LogAndTraceHelper.LogWarn(
                        "Obwohl „" + wwwAddress + "“ anhand des (lazy)-URL-Syntax-Checks keine gültige Web-Adresse " +
                        "ist, war ein DNS-Lookup erfolgreich. Also hier ignorieren.");
                }
                else
                {
                    throw new ZpRuntimeBusinessLogicException(
                        string.Format(Resources.NoValidWwwAddress, 
                        wwwAddress));
                }
            }
        }
    }

    private static bool coreCheckDns(string? www, bool throwIfInvalid)
    {
        if (String.IsNullOrEmpty(www))
        {
            return false;
        }

        var host = Uri.TryCreate(www, UriKind.Absolute, out var wwwUri)
            ? wwwUri.DnsSafeHost
            : www;

        try
        {
            // The IDN to ASCII conversion sits inside the try, so an invalid host name is handled
            // like a failed lookup.
            var entry = Dns.GetHostEntry(idn.GetAscii(host));
        }
        catch (Exception ex)
        {
            if (throwIfInvalid)
            {
                throw new ZpRuntimeBusinessLogicException(
                    string.Format(
                    Resources.NoSuchHost, host), ex);
            }
            return false;
        }

        return true;
    }

    /// <summary>
    /// The cancel check runs first, so a cancellation throws from inside the engine's logging
    /// callback. Debug and Verbose messages are dropped. The others get a direction tag and go to
    /// the "Publish" log with password protection.
    /// </summary>
    private static void onLogging(object sender, LoggingEventArgs args)
    {
        CancelHelper.CheckThrowCancel(args.UserState as Cancelable, null);

        if (args.Level != LoggingLevel.Debug && args.Level != LoggingLevel.Verbose)
        {
            string directionStr;
            switch (args.Direction)
            {
                case LoggingEventArgs.DirectionType.FromClient:
                    directionStr = "[S]";
                    break;

                case LoggingEventArgs.DirectionType.FromServer:
                    directionStr = "[R]";
                    break;

                case LoggingEventArgs.DirectionType.Informative:
                    directionStr = "[I]";
                    break;

                case LoggingEventArgs.DirectionType.Other:
                    directionStr = "[O]";
                    break;

                default:
                    directionStr = "[?]";
                    break;
            }

            LogCentral.Current["Publish"].PasswordProtection(true).Info("{0} {1}", directionStr, args.Message);

            // Sent commands, which carry the login, stay out of the general trace.
            if (args.Direction != LoggingEventArgs.DirectionType.FromClient)
            {
                LogAndTraceHelper.LogInfo(directionStr + " " + args.Message);
            }
        }
    }

    private WebPublishingServer publishingServer;
    private IWwwAddressHolder wwwAddressHolder;
	private IWebRequestAbstractor webRequestAbstractor;
    /// <summary>
    /// A single IdnMapping shared by all instances, used to convert host names to ASCII before the
    /// DNS lookup.
    /// </summary>
    private static readonly IdnMapping idn = new IdnMapping();

    private readonly IGlobalFolderEnvironment _globalFolderEnvironment;
}
}
