/*
 * Asks the server whether a dynamic module should be downloaded, using the
 * "dynamic-modules/download" route. The blocking and async methods send the same Method.Get
 * request with the model as JSON body, and each disposes its authenticated client when done. Both
 * reject a null model with ArgumentNullException before any work, and turn a missing reply model
 * into a NullReferenceException inside the exception wrapper.
 */
using NorvoFen.BackendRuntime.WebApiAccessor.Base;
using NorvoFen.BackendRuntime.WebApiAccessor.Models.DynamicModules;
using NorvoFen.BackendRuntime.WebApiAccessor.Internals;
using System.Text.Json;
using RestSharp;
using NorvoFen.BackendRuntime.WebApiAccessor.Models;

namespace NorvoFen.BackendRuntime.WebApiAccessor;
#pragma warning disable 1591

public sealed class DynamicModulesRestApiManager : BaseManager
{
    public DynamicModulesRestApiManager(ServerInformation si) : base(si)
    {
    }


    /// <summary>
    /// Blocking form with no cancellation token. Its wrapper label is
    /// "DynamicModulesRestApiManager.CheckDownloadModuleSync".
    /// </summary>
    public DynamicModuleDownloadResponseApiModel CheckDownloadModuleSync(DynamicModuleDownloadRequestApiModel info)
    {
        if(info is null)
        {
            throw new ArgumentNullException(nameof(info));
        }


        return DoCallExceptionWrapped(nameof(DynamicModulesRestApiManager) + '.' + nameof(CheckDownloadModuleSync), () =>
        {
            using (var client = CreateAuthenticatedClient())
            {
                var request = new RestRequest("dynamic-modules/download", Method.Get).AddJsonBody(info);

                return client.IntelliPost<DynamicModuleDownloadResponseApiModel>(request)
                    ?? throw new NullReferenceException();
            }
        });
    }


    /// <summary>
    /// Async form. The token flows into client creation and IntelliPostAsync, with an explicit
    /// cancellation check between them, before the request is built.
    /// </summary>
    public async Task<DynamicModuleDownloadResponseApiModel> CheckDownloadModule(DynamicModuleDownloadRequestApiModel info, CancellationToken cancellationToken = default)
    {
        if(info is null)
        {
            throw new ArgumentNullException(nameof(info));
        }


        return (await DoCallExceptionWrappedAsync(nameof(DynamicModulesRestApiManager) + '.' + nameof(CheckDownloadModule), async () =>
        {
            using (var client = await CreateAuthenticatedClientAsync(cancellationToken))
            {
                cancellationToken.ThrowIfCancellationRequested();

                var request = new RestRequest("dynamic-modules/download", Method.Get).AddJsonBody(info);

                return (await client.IntelliPostAsync<DynamicModuleDownloadResponseApiModel>(request, cancellationToken))
                    ?? throw new NullReferenceException();
            }
        }))!;
    }
}
