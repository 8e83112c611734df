/*
 * Sends widget download checks, either blocking or awaitable. Each method checks its argument,
 * then runs a lambda through DoCallExceptionWrapped labelled "WidgetsRestApiManager.<method>". The
 * lambda builds an authenticated client, attaches the request as a JSON body for widgets/download,
 * and turns a null reply into an exception.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using RestSharp;
using NorvoFen.BackendRuntime.WebApiAccessor.Base;
using NorvoFen.BackendRuntime.WebApiAccessor.Internals;
using NorvoFen.BackendRuntime.WebApiAccessor.Models;
using NorvoFen.BackendRuntime.WebApiAccessor.Models.Widgets;

namespace NorvoFen.BackendRuntime.WebApiAccessor;

public sealed class WidgetsRestApiManager : BaseManager
{
  public WidgetsRestApiManager(ServerInformation si)
    : base(si)
  {
  }

  // BackendApi synchronous
  public WidgetDownloadResponseApiModel CheckDownloadWidgetsSync(WidgetDownloadRequestApiModel info)
  {
    // Checked outside the wrapped lambda, so a null argument reaches the caller directly as
    // ArgumentNullException.
    if (info == null) throw new ArgumentNullException(nameof(info));

    // The using declaration disposes the client when the lambda returns, so every call builds a
    // fresh authenticated client.
    return DoCallExceptionWrapped<WidgetDownloadResponseApiModel>(
        nameof(WidgetsRestApiManager) + "." + nameof(CheckDownloadWidgetsSync),
        () =>
        {
          using RestClient client = CreateAuthenticatedClient();
          RestRequest request = new RestRequest("widgets/download", Method.Get).AddJsonBody(info);
          // A null reply becomes a NullReferenceException thrown inside the lambda, so it goes
          // through the wrapper like any other failure.
          WidgetDownloadResponseApiModel res = client.IntelliPost<WidgetDownloadResponseApiModel>(request) ?? throw new NullReferenceException();
          return res;
        });
  }

  // BackendApi Async
  public async Task<WidgetDownloadResponseApiModel> CheckDownloadWidgets(
      WidgetDownloadRequestApiModel info,
      CancellationToken cancellationToken = default)
  {
    // In an async method this throw is stored in the returned Task, so the caller sees it on
    // await.
    if (info == null) throw new ArgumentNullException(nameof(info));

    return await DoCallExceptionWrappedAsync<WidgetDownloadResponseApiModel>(
        nameof(WidgetsRestApiManager) + "." + nameof(CheckDownloadWidgets),
        async () =>
        {
          using RestClient client = await CreateAuthenticatedClientAsync(cancellationToken);
          // Stops before the request is sent if cancellation was requested while the client was
          // being created.
          cancellationToken.ThrowIfCancellationRequested();

          RestRequest request = new RestRequest("widgets/download", Method.Get).AddJsonBody(info);
          WidgetDownloadResponseApiModel res = await client.IntelliPostAsync<WidgetDownloadResponseApiModel>(request, cancellationToken) ?? throw new NullReferenceException();
          return res;
        });
  }
}
