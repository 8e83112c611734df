/*
 * Sends one async update check for cumulated components to
 * "cumulated-components/check-download-updates". A null model is rejected up front. Then, inside
 * DoCallExceptionWrappedAsync, an authenticated client is created and disposed, the model goes as
 * JSON in a Method.Get RestRequest, and a null reply becomes a NullReferenceException.
 */
using NorvoFen.BackendRuntime.WebApiAccessor.Base;
using NorvoFen.BackendRuntime.WebApiAccessor.Internals;
using NorvoFen.BackendRuntime.WebApiAccessor.Models;
using NorvoFen.BackendRuntime.WebApiAccessor.Models.CumulatedComponents;
using System.Text.Json;
using RestSharp;

namespace NorvoFen.BackendRuntime.WebApiAccessor;
#pragma warning disable 1591

public sealed class CumulatedComponentsRestApiManager : BaseManager
{
    public CumulatedComponentsRestApiManager(ServerInformation si) : base(si)
    {
    }


    public async Task<CumulatedComponentsUpdateCheckResponseApiModel> CheckDownloadUpdates(CumulatedComponentsUpdateCheckRequestApiModel info, CancellationToken cancellationToken = default)
    {
        if(info is null)
        {
            throw new ArgumentNullException(nameof(info));
        }


        return (await DoCallExceptionWrappedAsync(nameof(CumulatedComponentsRestApiManager) + '.' + nameof(CheckDownloadUpdates), async () =>
        {
            using (var client = await CreateAuthenticatedClientAsync(cancellationToken))
            {
                // Checked after client creation, so a cancel requested in the meantime stops the
                // call before anything is sent.
                cancellationToken.ThrowIfCancellationRequested();

                var request = new RestRequest("cumulated-components/check-download-updates", Method.Get).AddJsonBody(info);

                return (await client.IntelliPostAsync<CumulatedComponentsUpdateCheckResponseApiModel>(request, cancellationToken)) ?? throw new NullReferenceException();
            }
        }))!;
    }

}
