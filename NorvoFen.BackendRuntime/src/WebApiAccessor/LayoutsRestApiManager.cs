/*
 * Requests layout download information from "layouts/download" through a blocking and an async
 * variant. The two differ only in how the client is created, which sending call is used, and
 * cancellation. Both get their request from createDownloadRequest, so the route, JSON body and
 * timeout are set in one place and a change there affects both.
 */
using NorvoFen.BackendRuntime.WebApiAccessor.Models.Layouts;
using NorvoFen.BackendRuntime.WebApiAccessor.Base;
using NorvoFen.BackendRuntime.WebApiAccessor.Internals;
using System.Text.Json;
using RestSharp;
using NorvoFen.BackendRuntime.WebApiAccessor.Models;

namespace NorvoFen.BackendRuntime.WebApiAccessor;
#pragma warning disable 1591

public sealed class LayoutsRestApiManager : BaseManager
{
    public LayoutsRestApiManager(ServerInformation si) : base(si)
    {
    }


    public LayoutDownloadResponseApiModel CheckDownloadLayoutSync(LayoutDownloadRequestApiModel info)
    {
        if(info is null)
        {
            throw new ArgumentNullException(nameof(info));
        }


        return DoCallExceptionWrapped(nameof(LayoutsRestApiManager) + '.' + nameof(CheckDownloadLayoutSync), () =>
        {
            using (var client = CreateAuthenticatedClient())
            {
                var request = createDownloadRequest(info);

                return client.IntelliPost<LayoutDownloadResponseApiModel>(request)
                    ?? throw new NullReferenceException();
            }
        });
    }



    /// <summary>
    /// The token is passed to client creation and to IntelliPostAsync, and is checked after the
    /// client exists but before the request is built.
    /// </summary>
    public async Task<LayoutDownloadResponseApiModel> CheckDownloadLayout(LayoutDownloadRequestApiModel info, CancellationToken cancellationToken = default)
    {
        if(info is null)
        {
            throw new ArgumentNullException(nameof(info));
        }


        return (await DoCallExceptionWrappedAsync(nameof(LayoutsRestApiManager) + '.' + nameof(CheckDownloadLayout), async () =>
        {
            using (var client = await CreateAuthenticatedClientAsync(cancellationToken))
            {
                cancellationToken.ThrowIfCancellationRequested();

                var request = createDownloadRequest(info);

                return (await client.IntelliPostAsync<LayoutDownloadResponseApiModel>(request, cancellationToken))
                    ?? throw new NullReferenceException();
            }
        }))!;
    }



    /// <summary>
    /// The timeout is RequestTimeoutSeconds read through Si when that value is above zero,
    /// otherwise 20 minutes. For example, a value of 90 gives a 90-second timeout, while 0 or -5
    /// both fall back to 20 minutes. The request uses Method.Get and carries the model as JSON
    /// body.
    /// </summary>
    private RestRequest createDownloadRequest(LayoutDownloadRequestApiModel info)
    {
        return new RestRequest("layouts/download", Method.Get) { Timeout = Si.RequestTimeoutSeconds > 0 ? TimeSpan.FromSeconds(Si.RequestTimeoutSeconds) : TimeSpan.FromMinutes(20)}.AddJsonBody(info);
    }
}
