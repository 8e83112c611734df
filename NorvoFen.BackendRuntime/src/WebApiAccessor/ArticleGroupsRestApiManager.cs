/*
 * Asks the server about downloading an article group through the "article-groups/download" route,
 * as both a blocking call and an async call with cancellation. Both build the same request: a
 * Method.Get RestRequest carrying the request model as JSON. Each sends it through an
 * authenticated client that is disposed afterwards, and throws NullReferenceException inside the
 * exception wrapper when no reply model comes back.
 */
using NorvoFen.BackendRuntime.WebApiAccessor.Base;
using NorvoFen.BackendRuntime.WebApiAccessor.Models.ArticleGroups;
using NorvoFen.BackendRuntime.WebApiAccessor.Internals;
using System.Text.Json;
using RestSharp;
using NorvoFen.BackendRuntime.WebApiAccessor.Models;

namespace NorvoFen.BackendRuntime.WebApiAccessor;
#pragma warning disable 1591

public sealed class ArticleGroupsRestApiManager : BaseManager
{
    public ArticleGroupsRestApiManager(ServerInformation si) : base(si)
    {
    }


    /// <summary>
    /// Blocking variant that uses CreateAuthenticatedClient, IntelliPost and
    /// DoCallExceptionWrapped. It takes no cancellation token, so a caller has no way to cancel it.
    /// </summary>
    public ArticleGroupDownloadResponseApiModel CheckDownloadArticleGroupSync(ArticleGroupDownloadRequestApiModel info)
    {
        if(info is null)
        {
            throw new ArgumentNullException(nameof(info));
        }


        return DoCallExceptionWrapped(nameof(ArticleGroupsRestApiManager) + '.' + nameof(CheckDownloadArticleGroupSync), () =>
        {
            using (var client = CreateAuthenticatedClient())
            {
                var request = new RestRequest("article-groups/download", Method.Get).AddJsonBody(info);

                return client.IntelliPost<ArticleGroupDownloadResponseApiModel>(request)
                    ?? throw new NullReferenceException();
            }
        });
    }



    /// <summary>
    /// Async variant. The token is passed to client creation and to IntelliPostAsync, and is
    /// checked once more before the request is built.
    /// </summary>
    public async Task<ArticleGroupDownloadResponseApiModel> CheckDownloadArticleGroup(ArticleGroupDownloadRequestApiModel info, CancellationToken cancellationToken = default)
    {
        if(info is null)
        {
            throw new ArgumentNullException(nameof(info));
        }


        return (await DoCallExceptionWrappedAsync(nameof(ArticleGroupsRestApiManager) + '.' + nameof(CheckDownloadArticleGroup), async () =>
        {
            using (var client = await CreateAuthenticatedClientAsync(cancellationToken))
            {
                cancellationToken.ThrowIfCancellationRequested();

                var request = new RestRequest("article-groups/download", Method.Get).AddJsonBody(info);

                return (await client.IntelliPostAsync<ArticleGroupDownloadResponseApiModel>(request, cancellationToken))
                    ?? throw new NullReferenceException();
            }
        }))!;
    }
}
