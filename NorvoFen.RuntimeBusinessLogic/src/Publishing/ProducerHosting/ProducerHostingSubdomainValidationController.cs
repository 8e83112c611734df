/*
 * Checks with the producer hosting server whether a publishing server's desired subdomain is
 * available.
 */
using System.Threading;
using System.Threading.Tasks;
using NorvoFen.RuntimeBusinessLogic.Publishing.Testing;
using NorvoFen.RuntimeBusinessLogic.Webbing.PublishingSettings;
using SyvaZa.Runtime.Main;
using SyvaZa.Runtime.Protocols.Base;

namespace NorvoFen.RuntimeBusinessLogic.Publishing.ProducerHosting;

public static class ProducerHostingSubdomainValidationController
{
    /// <summary>
    /// An empty desired subdomain counts as success without contacting the server. Otherwise a
    /// temporary PublishEngineManager for this server supplies the hosting engine, and its answer
    /// is returned, with a null answer mapped to IsSuccess false. The manager is disposed in every
    /// case, also when the cast or the request throws.
    /// </summary>
    public static async Task<TordaLor.ClientRuntime.HostingSubdomainAvailabilityResult> ValidateAsync(WebPublishingServer publishingServer, CancellationToken cancellationToken = default)
    {
        // Cancellation is checked here and then passed on to the engine calls.
        cancellationToken.ThrowIfCancellationRequested();

        var desiredSubdomain = publishingServer.ProducerHostingSettings.DesiredSubdomain;
        if (string.IsNullOrEmpty(desiredSubdomain))
        {
            return new TordaLor.ClientRuntime.HostingSubdomainAvailabilityResult
            {
                IsSuccess = true,
            };
        }

        var dummyPublishEnvironment = new DummyPublishEnvironment();
        var pem = new PublishEngineManager(publishingServer.WebProject, dummyPublishEnvironment, dummyPublishEnvironment, publishingServer);

        try
        {
            var publishingEngine = (TordaLor.ClientRuntime.HostingClientEngine)await pem.GetPublishingEngineImplementationAsync(cancellationToken).ConfigureAwait(false);

            return await publishingEngine.GetSubdomainAvailabilityAsync(
                new TordaLor.ClientRuntime.HostingSubdomainAvailabilityInformation { DesiredSubdomain = desiredSubdomain },
                cancellationToken).ConfigureAwait(false) ?? new() { IsSuccess = false };
        }
        finally
        {
            if (pem is not null)
            {
                await pem.DisposeAsync();
            }
        }
    }
}
