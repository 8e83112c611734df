/*
 * Asks the producer hosting server for a project's public root URL and stores it as the project's
 * WWW address when it differs. FetchAsynchronously queues FetchAndStoreAsync on the thread pool
 * manager. FetchAndStoreAsync checks that the project is loaded and uses the producer hosting
 * protocol. doFetchAsync gets the hosting engine from a PublishEngineManager, either the one
 * passed in or a temporary one it disposes itself. Errors are logged as warnings instead of being
 * thrown to the caller.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using ZetaAsync;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBase.ThreadPooling;
using NorvoFen.RuntimeBusinessLogic.Publishing.Testing;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Webbing.PublishingSettings;
using SyvaZa.Runtime.Main;
using SyvaZa.Runtime.Protocols.Base;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Publishing.ProducerHosting;

/// <summary>
/// Fetches the server-provided producer-hosting information.
/// </summary>
public class ProducerHostingServerInformationFetcher
{
    private readonly PublishEngineManager _pem;
    private readonly WebProject _project;

    public ProducerHostingServerInformationFetcher(PublishEngineManager _pem, WebProject project)
    {
        this._pem = _pem;
        _project = project;
    }

    /// <summary>
    /// Without a manager, each fetch builds its own PublishEngineManager over a dummy publish
    /// environment.
    /// </summary>
    public ProducerHostingServerInformationFetcher(WebProject project)
       : this(null, project)
    {
        // Nothing here
    }

    public void FetchAsynchronously(AsynchronousMode asynchronousMode, string desiredSubdomain)
    {
        // The queued callback only runs FetchAndStoreAsync, which catches and logs its own
        // exceptions.
        ThreadPoolManager.Instance.QueueWorkItem("Fetching server information.", asynchronousMode, new ThreadQueueWorkItemCallback(async a => await FetchAndStoreAsync(desiredSubdomain).ConfigureAwait(false)));
    }

    public async Task FetchAndStoreAsync(string desiredSubdomain, CancellationToken cancellationToken = default)
    {
        try
        {
            // Cancellation here is caught by the catch below and logged as a warning like any
            // other error.
            cancellationToken.ThrowIfCancellationRequested();

            var project = _project;
            if (project?.IsLoaded is true)
            {
                var settingsPublishing = project.SettingsPublishing;
                if (settingsPublishing is not null)
                {
                    var publishingServer = settingsPublishing.PublishingServer;
                    if (publishingServer?.WebPublishingProtocol is WebPublishingProtocolType.ProducerHosting)
                    {
                        // Settings are loaded before the comparison and again before writing,
                        // because a network call is awaited in between.
                        _project.SettingsGeneral.Load();
                        var publicRootUrl = await doFetchAsync(desiredSubdomain, cancellationToken).ConfigureAwait(false);
                        // Writes only a non-empty URL that differs from the current address
                        // ignoring case; an empty current address always leads to a write, and a
                        // difference only in letter case does not.
                        if (!string.IsNullOrEmpty(publicRootUrl) && (string.IsNullOrEmpty(_project.SettingsGeneral.WwwAddress) || !_project.SettingsGeneral.WwwAddress.EqualsNoCase(publicRootUrl)))
                        {
                            project = _project;
                            // The project is checked again because it may have been unloaded while
                            // the request ran.
                            if (project?.IsLoaded is true)
                            {
                                _project.SettingsGeneral.Load();
                                _project.SettingsGeneral.WwwAddress = publicRootUrl;
                                _project.SettingsGeneral.Store();
                            }
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            LogAndTraceHelper.LogWarn(ex, "Ignoring exception during async producer hosting URL fetching.");
        }
    }

    private async Task<string> doFetchAsync(string desiredSubdomain, CancellationToken cancellationToken)
    {
        var dummyPublishEnvironment = new DummyPublishEnvironment();
        var pem = _pem;
        bool mustDispose = false;
        if (pem is null)
        {
            pem = new PublishEngineManager(_project, dummyPublishEnvironment, dummyPublishEnvironment, null);
            mustDispose = true;
        }

        try
        {
            // The cast needs the hosting client engine; any other engine throws
            // InvalidCastException outside the inner try, and it reaches the caller's catch.
            var publishingEngine = (TordaLor.ClientRuntime.HostingClientEngine)await pem.GetPublishingEngineImplementationAsync(cancellationToken).ConfigureAwait(false);

            try
            {
                // A null server answer gives a null URL, which the caller ignores.
                var publicRootUrl = (await publishingEngine.GetServerInformationAsync(
                    new TordaLor.ClientRuntime.HostingServerInformationInformation { DesiredSubdomain = desiredSubdomain },
                    cancellationToken).ConfigureAwait(false))?.PublicRootUrl;
                return publicRootUrl;
            }
            catch (Exception ex)
            {
                LogAndTraceHelper.LogWarn(ex, "Ignoring exception during producer hosting URL fetching.");
                return null;
            }
        }
        finally
        {
            // Only a manager created here is disposed; one passed to the constructor is left to
            // its owner.
            if (mustDispose)
            {
#pragma warning disable VSTHRD111 // Use .ConfigureAwait(bool)
                await pem.DisposeAsync().ConfigureAwait(false);
#pragma warning restore VSTHRD111 // Use .ConfigureAwait(bool)
            }
        }
    }
}
