/*
 * Wraps the backend's "misc" REST endpoints: freeware version notice, additional client settings,
 * ping, log, report import and UI notification. Each of the six has a blocking method ending in
 * Sync and an async method that takes a CancellationToken. Every method rejects a null model, then
 * runs a lambda through DoCallExceptionWrapped or DoCallExceptionWrappedAsync, labelled
 * "ClassName.MethodName". Inside the lambda it creates its own authenticated client, sends the
 * model as a JSON body to a relative "misc/..." resource through IntelliPost or IntelliPostAsync,
 * and disposes the client on the way out.
 */
using RestSharp;
using NorvoFen.BackendRuntime.WebApiAccessor.Base;
using NorvoFen.BackendRuntime.WebApiAccessor.Internals;
using NorvoFen.BackendRuntime.WebApiAccessor.Models.Misc;
using NorvoFen.BackendRuntime.WebApiAccessor.Models;

namespace NorvoFen.BackendRuntime.WebApiAccessor;

/// <summary>
/// Declares no fields of its own, so calls share no state here. The server details reach it only
/// through the ServerInformation handed to BaseManager.
/// </summary>
public sealed class MiscRestApiManager : BaseManager
{
    /// <summary>
    /// The class constructor
    /// </summary>
    /// <param name="si">The server information to connect to the backend</param>
    public MiscRestApiManager(ServerInformation si)
        : base(si)
    {
        // nothing
    } // End of the constructor




    /// <summary>
    /// Blocking twin of GetFreewareVersionNotify at the end of the class. It uses the same resource
    /// and response type but takes no token, so a started call runs until the client returns or
    /// throws.
    /// </summary>
    public MiscFreewareVersionNotifyResponseApiModel GetFreewareVersionNotifySync(MiscFreewareVersionNotifyRequestApiModel info)
    {
        // The null check runs before the wrapper and before any client exists. The
        // ArgumentNullException is therefore thrown by this method itself, not from inside the
        // wrapped lambda.
        if (info == null) throw new ArgumentNullException(nameof(info));

        // The label string matches "ClassName.MethodName". Keep it in step if the method is
        // renamed or copied.
        return DoCallExceptionWrapped("MiscRestApiManager.GetFreewareVersionNotifySync", () =>
        {
            // Each call gets a fresh client. The using block disposes it on every exit, including
            // the throw below.
            using (var tmpRestClient = CreateAuthenticatedClient())
            {
                // The resource is a relative path, and the request model travels as a JSON body
                // rather than as query parameters.
                var request = new RestRequest("misc/freeware-version-notify", Method.Get)
                    .AddJsonBody(info);

                // A null deserialized result becomes a NullReferenceException raised inside the
                // lambda, so the lambda never yields null.
                return tmpRestClient.IntelliPost<MiscFreewareVersionNotifyResponseApiModel>(request)
                    ?? throw new NullReferenceException();
            } // End of using tmpRestClient
        });
    } // End of the public method GetFreewareVersionNotifySync




    /// <summary>
    /// Follows the same steps against misc/additional-client-settings. GetAdditionalClientSettings
    /// below is its async twin.
    /// </summary>
    public MiscAdditionalClientSettingsResponseApiModel GetAdditionalClientSettingsSync(MiscAdditionalClientSettingsRequestApiModel info)
    {
        if (info == null) throw new ArgumentNullException(nameof(info));

        return DoCallExceptionWrapped("MiscRestApiManager.GetAdditionalClientSettingsSync", () =>
        {
            using (var tmpRestClient = CreateAuthenticatedClient())
            {
                var request = new RestRequest("misc/additional-client-settings", Method.Get)
                    .AddJsonBody(info);

                return tmpRestClient.IntelliPost<MiscAdditionalClientSettingsResponseApiModel>(request)
                    ?? throw new NullReferenceException();
            } // End of using tmpRestClient
        });
    } // End of the public method GetAdditionalClientSettingsSync




    /// <summary>
    /// Cancellation is honoured at three points: during client creation, by the explicit check once
    /// the client exists, and during the send.
    /// </summary>
    public async Task<MiscAdditionalClientSettingsResponseApiModel> GetAdditionalClientSettings(MiscAdditionalClientSettingsRequestApiModel info, CancellationToken cancellationToken = default)
    {
        if (info == null) throw new ArgumentNullException(nameof(info));

        return await DoCallExceptionWrappedAsync("MiscRestApiManager.GetAdditionalClientSettings", async () =>
        {
            // The token goes to client creation, so cancelling can stop the call before any
            // request is built.
            using (var tmpRestClient = await CreateAuthenticatedClientAsync(cancellationToken))
            {
                // Catches a cancellation that arrived while the client was being created. The
                // throw leaves the using block, so the client is still disposed.
                cancellationToken.ThrowIfCancellationRequested();
                var request = new RestRequest("misc/additional-client-settings", Method.Get)
                    .AddJsonBody(info);

                // The token also reaches the send. A null result is rejected exactly as in the
                // blocking twin.
                return await tmpRestClient.IntelliPostAsync<MiscAdditionalClientSettingsResponseApiModel>(request, cancellationToken)
                    ?? throw new NullReferenceException();
            } // End of using tmpRestClient
        });
    } // End of the public method GetAdditionalClientSettings




    /// <summary>
    /// Blocking call to misc/ping that returns the ping response model and never returns null from
    /// the lambda.
    /// </summary>
    public MiscPingResponseApiModel PingSync(MiscPingRequestApiModel info)
    {
        if (info == null) throw new ArgumentNullException(nameof(info));

        return DoCallExceptionWrapped("MiscRestApiManager.PingSync", () =>
        {
            using (var tmpRestClient = CreateAuthenticatedClient())
            {
                var request = new RestRequest("misc/ping", Method.Get)
                    .AddJsonBody(info);

                return tmpRestClient.IntelliPost<MiscPingResponseApiModel>(request)
                    ?? throw new NullReferenceException();
            } // End of using tmpRestClient
        });
    } // End of the public method PingSync




    /// <summary>
    /// Async twin of PingSync with the same resource, response type and cancellation points as
    /// GetAdditionalClientSettings.
    /// </summary>
    public async Task<MiscPingResponseApiModel> Ping(MiscPingRequestApiModel info, CancellationToken cancellationToken = default)
    {
        if (info == null) throw new ArgumentNullException(nameof(info));

        return await DoCallExceptionWrappedAsync("MiscRestApiManager.Ping", async () =>
        {
            using (var tmpRestClient = await CreateAuthenticatedClientAsync(cancellationToken))
            {
                cancellationToken.ThrowIfCancellationRequested();
                var request = new RestRequest("misc/ping", Method.Get)
                    .AddJsonBody(info);

                return await tmpRestClient.IntelliPostAsync<MiscPingResponseApiModel>(request, cancellationToken)
                    ?? throw new NullReferenceException();
            } // End of using tmpRestClient
        });
    } // End of the public method Ping




    /// <summary>
    /// Sends the log model and returns nothing to the caller. Unlike the other methods, no response
    /// type is requested.
    /// </summary>
    public void LogSync(MiscLogRequestApiModel info)
    {
        if (info == null) throw new ArgumentNullException(nameof(info));

        DoCallExceptionWrapped("MiscRestApiManager.LogSync", () =>
        {
            using (var tmpRestClient = CreateAuthenticatedClient())
            {
                var request = new RestRequest("misc/log", Method.Get)
                    .AddJsonBody(info);

                // The non-generic IntelliPost is used, so no result is read and there is no
                // null-to-exception step here.
                tmpRestClient.IntelliPost(request);
                // Only gives the lambda a value to return. LogSync discards whatever the wrapper
                // hands back.
                return 0;
            } // End of using tmpRestClient
        });
    } // End of the public method LogSync




    /// <summary>
    /// The lambda returns no value, so the async wrapper is used without a result type. Awaiting it
    /// means Log completes only after the wrapped call does.
    /// </summary>
    public async Task Log(MiscLogRequestApiModel info, CancellationToken cancellationToken = default)
    {
        if (info == null) throw new ArgumentNullException(nameof(info));

        await DoCallExceptionWrappedAsync("MiscRestApiManager.Log", async () =>
        {
            using (var tmpRestClient = await CreateAuthenticatedClientAsync(cancellationToken))
            {
                // This check catches a cancellation requested during client creation, before the
                // log request is built.
                cancellationToken.ThrowIfCancellationRequested();
                var request = new RestRequest("misc/log", Method.Get)
                    .AddJsonBody(info);

                // Any response content is ignored, and no null check is made.
                await tmpRestClient.IntelliPostAsync(request, cancellationToken);
            } // End of using tmpRestClient
        });
    } // End of the public method Log




    /// <summary>
    /// Blocking call to misc/report-import that returns the report import response model.
    /// </summary>
    public MiscReportImportResponseApiModel ReportImportSync(MiscReportImportRequestApiModel info)
    {
        if (info == null) throw new ArgumentNullException(nameof(info));

        return DoCallExceptionWrapped("MiscRestApiManager.ReportImportSync", () =>
        {
            using (var tmpRestClient = CreateAuthenticatedClient())
            {
                var request = new RestRequest("misc/report-import", Method.Get)
                    .AddJsonBody(info);

                return tmpRestClient.IntelliPost<MiscReportImportResponseApiModel>(request)
                    ?? throw new NullReferenceException();
            } // End of using tmpRestClient
        });
    } // End of the public method ReportImportSync




    /// <summary>
    /// Async twin of ReportImportSync. The token is checked after the client exists and is passed
    /// on to the send.
    /// </summary>
    public async Task<MiscReportImportResponseApiModel> ReportImport(MiscReportImportRequestApiModel info, CancellationToken cancellationToken = default)
    {
        if (info == null) throw new ArgumentNullException(nameof(info));

        return await DoCallExceptionWrappedAsync("MiscRestApiManager.ReportImport", async () =>
        {
            using (var tmpRestClient = await CreateAuthenticatedClientAsync(cancellationToken))
            {
                cancellationToken.ThrowIfCancellationRequested();
                var request = new RestRequest("misc/report-import", Method.Get)
                    .AddJsonBody(info);

                return await tmpRestClient.IntelliPostAsync<MiscReportImportResponseApiModel>(request, cancellationToken)
                    ?? throw new NullReferenceException();
            } // End of using tmpRestClient
        });
    } // End of the public method ReportImport




    /// <summary>
    /// Blocking call to misc/ui-notification. The model names use "Ui" while the method name uses
    /// "UI".
    /// </summary>
    public MiscUiNotificationResponseApiModel QueryUINotificationSync(MiscUiNotificationRequestApiModel info)
    {
        if (info == null) throw new ArgumentNullException(nameof(info));

        return DoCallExceptionWrapped("MiscRestApiManager.QueryUINotificationSync", () =>
        {
            using (var tmpRestClient = CreateAuthenticatedClient())
            {
                var request = new RestRequest("misc/ui-notification", Method.Get)
                    .AddJsonBody(info);

                return tmpRestClient.IntelliPost<MiscUiNotificationResponseApiModel>(request)
                    ?? throw new NullReferenceException();
            } // End of using tmpRestClient
        });
    } // End of the public method QueryUINotificationSync




    /// <summary>
    /// Async twin of QueryUINotificationSync with the same resource and response type.
    /// </summary>
    public async Task<MiscUiNotificationResponseApiModel> QueryUINotification(MiscUiNotificationRequestApiModel info, CancellationToken cancellationToken = default)
    {
        if (info == null) throw new ArgumentNullException(nameof(info));

        return await DoCallExceptionWrappedAsync("MiscRestApiManager.QueryUINotification", async () =>
        {
            using (var tmpRestClient = await CreateAuthenticatedClientAsync(cancellationToken))
            {
                cancellationToken.ThrowIfCancellationRequested();
                var request = new RestRequest("misc/ui-notification", Method.Get)
                    .AddJsonBody(info);

                return await tmpRestClient.IntelliPostAsync<MiscUiNotificationResponseApiModel>(request, cancellationToken)
                    ?? throw new NullReferenceException();
            } // End of using tmpRestClient
        });
    } // End of the public method QueryUINotification




    /// <summary>
    /// Async twin of GetFreewareVersionNotifySync, which sits at the top of the class.
    /// </summary>
    public async Task<MiscFreewareVersionNotifyResponseApiModel> GetFreewareVersionNotify(MiscFreewareVersionNotifyRequestApiModel info, CancellationToken cancellationToken = default)
    {
        if (info == null) throw new ArgumentNullException(nameof(info));

        return await DoCallExceptionWrappedAsync("MiscRestApiManager.GetFreewareVersionNotify", async () =>
        {
            using (var tmpRestClient = await CreateAuthenticatedClientAsync(cancellationToken))
            {
                cancellationToken.ThrowIfCancellationRequested();
                var request = new RestRequest("misc/freeware-version-notify", Method.Get)
                    .AddJsonBody(info);

                return await tmpRestClient.IntelliPostAsync<MiscFreewareVersionNotifyResponseApiModel>(request, cancellationToken)
                    ?? throw new NullReferenceException();
            } // End of using tmpRestClient
        });
    } // End of the public method GetFreewareVersionNotify
} // End of the class MiscRestApiManager
