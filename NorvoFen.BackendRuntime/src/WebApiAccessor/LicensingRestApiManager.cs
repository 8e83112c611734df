/*
 * Activates and deactivates licenses on the server, each operation offered as a blocking method
 * and an async method with cancellation. All four follow one pattern: a null model throws
 * ArgumentNullException before any work. Inside the exception wrapper, an authenticated client is
 * created and disposed by using, and a Method.Get RestRequest to "licensing/activate" or
 * "licensing/deactivate" carries the model as JSON. A missing reply model throws
 * NullReferenceException. The sync and async variants of an operation share route and models, so a
 * route change must be made in both.
 */
using NorvoFen.BackendRuntime.WebApiAccessor.Base;
using NorvoFen.BackendRuntime.WebApiAccessor.Models;
using NorvoFen.BackendRuntime.WebApiAccessor.Models.Licensing;
using NorvoFen.BackendRuntime.WebApiAccessor.Internals;
using System.Text.Json;
using RestSharp;

namespace NorvoFen.BackendRuntime.WebApiAccessor;
#pragma warning disable 1591

public sealed class LicensingRestApiManager : BaseManager
{
    /// <summary>
    /// Passes the server information on to BaseManager and adds no state.
    /// </summary>
    public LicensingRestApiManager(ServerInformation si) : base(si)
    {
    }





    /// <summary>
    /// Blocking activation with no cancellation token. The wrapper label is
    /// "LicensingRestApiManager.ActivateLicenseSync".
    /// </summary>
    public LicenseActivationActivateResponseApiModel ActivateLicenseSync(LicenseActivationActivateRequestApiModel info)
    {
        if (info is null)
        {
            throw new ArgumentNullException(nameof(info));
        }


        return DoCallExceptionWrapped(nameof(LicensingRestApiManager) + '.' + nameof(ActivateLicenseSync), () =>
        {
            using (var client = CreateAuthenticatedClient())
            {
                var request = new RestRequest("licensing/activate", Method.Get).AddJsonBody(info);

                return client.IntelliPost<LicenseActivationActivateResponseApiModel>(request)
                    ?? throw new NullReferenceException();
            }
        });
    }
    /// <summary>
    /// Async activation. Cancellation is checked after the client is created and before the request
    /// is built.
    /// </summary>
    public async Task<LicenseActivationActivateResponseApiModel> ActivateLicense(LicenseActivationActivateRequestApiModel info, CancellationToken cancellationToken = default)
    {
        if (info is null)
        {
            throw new ArgumentNullException(nameof(info));
        }


        return (await DoCallExceptionWrappedAsync(nameof(LicensingRestApiManager) + '.' + nameof(ActivateLicense), async () =>
        {
            using (var client = await CreateAuthenticatedClientAsync(cancellationToken))
            {
                cancellationToken.ThrowIfCancellationRequested();

                var request = new RestRequest("licensing/activate", Method.Get).AddJsonBody(info);

                // The ! after the await only silences the nullable warning and performs no runtime
                // check.
                return (await client.IntelliPostAsync<LicenseActivationActivateResponseApiModel>(request, cancellationToken))
                    ?? throw new NullReferenceException();
            }
        }))!;
    }




    /// <summary>
    /// Blocking deactivation, built like ActivateLicenseSync but sent to "licensing/deactivate".
    /// </summary>
    public LicenseActivationDeactivateResponseApiModel DeactivateLicenseSync(LicenseActivationDeactivateRequestApiModel info)
    {
        if (info is null)
        {
            throw new ArgumentNullException(nameof(info));
        }


        return DoCallExceptionWrapped(nameof(LicensingRestApiManager) + '.' + nameof(DeactivateLicenseSync), () =>
        {
            using (var client = CreateAuthenticatedClient())
            {
                var request = new RestRequest("licensing/deactivate", Method.Get).AddJsonBody(info);

                return client.IntelliPost<LicenseActivationDeactivateResponseApiModel>(request)
                    ?? throw new NullReferenceException();
            }
        });
    }
    /// <summary>
    /// Async deactivation, with the same route and models as DeactivateLicenseSync and the same
    /// cancellation point as ActivateLicense.
    /// </summary>
    public async Task<LicenseActivationDeactivateResponseApiModel> DeactivateLicense(LicenseActivationDeactivateRequestApiModel info, CancellationToken cancellationToken = default)
    {
        if (info is null)
        {
            throw new ArgumentNullException(nameof(info));
        }


        return (await DoCallExceptionWrappedAsync(nameof(LicensingRestApiManager) + '.' + nameof(DeactivateLicense), async () =>
        {
            using (var client = await CreateAuthenticatedClientAsync(cancellationToken))
            {
                cancellationToken.ThrowIfCancellationRequested();

                var request = new RestRequest("licensing/deactivate", Method.Get).AddJsonBody(info);

                return (await client.IntelliPostAsync<LicenseActivationDeactivateResponseApiModel>(request, cancellationToken))
                    ?? throw new NullReferenceException();
            }
        }))!;
    }
}
