/*
 * Wraps the backend's project-templates/download endpoint in a blocking call and an async call,
 * which return the same response model. Both reject a null request first, then run inside the
 * exception wrapper. Each creates its own authenticated client, sends the request model as a JSON
 * body and disposes the client when done. A null result is turned into a NullReferenceException.
 * Only the async form takes a CancellationToken.
 */
using RestSharp;
using NorvoFen.BackendRuntime.WebApiAccessor.Base;
using NorvoFen.BackendRuntime.WebApiAccessor.Internals;
using NorvoFen.BackendRuntime.WebApiAccessor.Models.ProjectTemplates;
using NorvoFen.BackendRuntime.WebApiAccessor.Models;

namespace NorvoFen.BackendRuntime.WebApiAccessor;

/// <summary>
/// Declares no fields, so the two methods share nothing beyond what BaseManager holds.
/// </summary>
public sealed class ProjectTemplatesRestApiManager : BaseManager
{
    /// <summary>
    /// The class constructor
    /// </summary>
    /// <param name="si">The server information to connect to the backend</param>
    public ProjectTemplatesRestApiManager(ServerInformation si)
        : base(si)
    {
        // nothing
    } // End of the constructor




    /// <summary>
    /// Blocking form. With no token, a started call runs until the client returns or throws.
    /// </summary>
    public ProjectTemplateDownloadResponseApiModel CheckDownloadProjectTemplateSync(ProjectTemplateDownloadRequestApiModel info)
    {
        // Throwing before the wrapper means no client is created for a null argument.
        if (info == null) throw new ArgumentNullException(nameof(info));

        return DoCallExceptionWrapped("ProjectTemplatesRestApiManager.CheckDownloadProjectTemplateSync", () =>
        {
            using (var tmpRestClient = CreateAuthenticatedClient())
            {
                var request = new RestRequest("project-templates/download", Method.Get)
                    .AddJsonBody(info);

                return tmpRestClient.IntelliPost<ProjectTemplateDownloadResponseApiModel>(request)
                    ?? throw new NullReferenceException();
            } // End of using tmpRestClient
        });
    } // End of the public method CheckDownloadProjectTemplateSync




    /// <summary>
    /// Async form of CheckDownloadProjectTemplateSync against the same resource.
    /// </summary>
    public async Task<ProjectTemplateDownloadResponseApiModel> CheckDownloadProjectTemplate(ProjectTemplateDownloadRequestApiModel info, CancellationToken cancellationToken = default)
    {
        if (info == null) throw new ArgumentNullException(nameof(info));

        return await DoCallExceptionWrappedAsync("ProjectTemplatesRestApiManager.CheckDownloadProjectTemplate", async () =>
        {
            using (var tmpRestClient = await CreateAuthenticatedClientAsync(cancellationToken))
            {
                // A cancellation that arrived during client creation stops the call here, before
                // the request is built.
                cancellationToken.ThrowIfCancellationRequested();
                var request = new RestRequest("project-templates/download", Method.Get)
                    .AddJsonBody(info);

                // The token also reaches the send, and a null result is rejected as in the
                // blocking form.
                return await tmpRestClient.IntelliPostAsync<ProjectTemplateDownloadResponseApiModel>(request, cancellationToken)
                    ?? throw new NullReferenceException();
            } // End of using tmpRestClient
        });
    } // End of the public method CheckDownloadProjectTemplate
} // End of the class ProjectTemplatesRestApiManager
