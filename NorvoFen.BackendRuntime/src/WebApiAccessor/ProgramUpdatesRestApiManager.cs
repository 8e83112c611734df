/*
 * Gives the backend's program-update endpoints two async calls. IsUpdatePresent asks
 * program-updates/check and DownloadUpdate2 asks program-updates/download, and both send a
 * ProgramUpdateCheckRequestApiModel as the JSON body. Each validates its argument, then inside
 * DoCallExceptionWrappedAsync creates and disposes its own authenticated client. It checks the
 * token once the client exists and turns a null result into a NullReferenceException. Neither call
 * has a blocking form.
 */
using RestSharp;
using NorvoFen.BackendRuntime.WebApiAccessor.Base;
using NorvoFen.BackendRuntime.WebApiAccessor.Internals;
using NorvoFen.BackendRuntime.WebApiAccessor.Models;
using NorvoFen.BackendRuntime.WebApiAccessor.Models.ProgramUpdates;

namespace NorvoFen.BackendRuntime.WebApiAccessor;

/// <summary>
/// Declares no fields; connection state lives in BaseManager through the ServerInformation given to
/// the constructor.
/// </summary>
public sealed class ProgramUpdatesRestApiManager : BaseManager
{
    public ProgramUpdatesRestApiManager(ServerInformation si)
        : base(si)
    {
        // nothing
    } // End of the constructor




    public async Task<ProgramUpdateCheckResponseApiModel> IsUpdatePresent(ProgramUpdateCheckRequestApiModel info, CancellationToken cancellationToken = default)
    {
        // "is null" ignores any overloaded equality on the model. The check runs before the
        // wrapper, so the exception comes straight from this method.
        if (info is null) throw new ArgumentNullException(nameof(info));

        return await DoCallExceptionWrappedAsync("ProgramUpdatesRestApiManager.IsUpdatePresent", async () =>
        {
            using (var tmpRestClient = await CreateAuthenticatedClientAsync(cancellationToken))
            {
                // Stops a call cancelled during client creation before the request is built. The
                // using block still disposes the client.
                cancellationToken.ThrowIfCancellationRequested();
                var request = new RestRequest(resource: "program-updates/check", method: Method.Get)
                    .AddJsonBody(info);

                return await tmpRestClient.IntelliPostAsync<ProgramUpdateCheckResponseApiModel>(request, cancellationToken) ?? throw new NullReferenceException();
            } // End of the using
        });
    } // End of the method IsUpdatePresent




    /// <summary>
    /// Takes the check request model, not a download-specific one, so the object sent to
    /// IsUpdatePresent can be passed here unchanged.
    /// </summary>
    public async Task<ProgramUpdateDownloadResponseApiModel> DownloadUpdate2(ProgramUpdateCheckRequestApiModel info, CancellationToken cancellationToken = default)
    {
        if (info is null) throw new ArgumentNullException(nameof(info));

        return await DoCallExceptionWrappedAsync("ProgramUpdatesRestApiManager.DownloadUpdate2", async () =>
        {
            using (var tmpRestClient = await CreateAuthenticatedClientAsync(cancellationToken))
            {
                cancellationToken.ThrowIfCancellationRequested();
                var request = new RestRequest(resource: "program-updates/download", method: Method.Get)
                    .AddJsonBody(info);

                return await tmpRestClient.IntelliPostAsync<ProgramUpdateDownloadResponseApiModel>(request, cancellationToken) ?? throw new NullReferenceException();
            } // End of the using
        });
    } // End of the method DownloadUpdate2
} // End of the class ProgramUpdatesRestApiManager
