/*
 * Sends four AI-related requests to the server, one per public method, all built the same way. A
 * null request model is rejected first. The rest runs inside DoCallExceptionWrappedAsync under a
 * "Class.Method" label: open an authenticated client, check for cancellation, build a Method.Get
 * RestRequest to a fixed "ai/..." route with the model as JSON body, and send it through
 * IntelliPostAsync. No state is kept between calls, since each call creates and disposes its own
 * client.
 */
using System.Text.Json;
using RestSharp;
using NorvoFen.BackendRuntime.WebApiAccessor.Base;
using NorvoFen.BackendRuntime.WebApiAccessor.Internals;
using NorvoFen.BackendRuntime.WebApiAccessor.Models;
using NorvoFen.BackendRuntime.WebApiAccessor.Models.AI;

namespace NorvoFen.BackendRuntime.WebApiAccessor;
#pragma warning disable 1591

public sealed class AiRestApiManager : BaseManager
{
    /// <summary>
    /// Hands the server information to BaseManager and keeps nothing of its own.
    /// </summary>
    public AiRestApiManager(ServerInformation si) : base(si)
    {
    }



    public async Task<AiTokenStatusResponseApiModel> GetTokenStatus(AiTokenStatusRequestApiModel info, CancellationToken cancellationToken = default)
    {
        // Checked before the wrapper runs, so a null model throws ArgumentNullException straight
        // to the caller instead of passing through DoCallExceptionWrappedAsync.
        if (info is null)
        {
            throw new ArgumentNullException(nameof(info));
        }


        // The label here evaluates to "AiRestApiManager.GetTokenStatus". The trailing ! only tells
        // the compiler to treat the awaited result as non-null and adds no runtime check.
        return (await DoCallExceptionWrappedAsync(nameof(AiRestApiManager) + '.' + nameof(GetTokenStatus), async () =>
        {
            // The using block disposes the client on every exit, including cancellation and the
            // NullReferenceException below.
            using (var client = await CreateAuthenticatedClientAsync(cancellationToken))
            {
                // Client creation is awaited, so the token is checked again before any request is
                // built; a cancelled token throws OperationCanceledException here.
                cancellationToken.ThrowIfCancellationRequested();

                var request = new RestRequest("ai/token-status", Method.Get).AddJsonBody(info);

                // A null reply becomes an exception inside the delegate, so it reaches the wrapper
                // like any other failure.
                return (await client.IntelliPostAsync<AiTokenStatusResponseApiModel>(request, cancellationToken))
                    ?? throw new NullReferenceException();
            }
        }))!;
    }



    /// <summary>
    /// Same steps as GetTokenStatus, sent to "ai/test-prompt".
    /// </summary>
    public async Task<AiRunTestPromptResponseApiModel> RunTestPrompt(AiRunTestPromptRequestApiModel info, CancellationToken cancellationToken = default)
    {
        if (info is null)
        {
            throw new ArgumentNullException(nameof(info));
        }


        return (await DoCallExceptionWrappedAsync(nameof(AiRestApiManager) + '.' + nameof(RunTestPrompt), async () =>
        {
            using (var client = await CreateAuthenticatedClientAsync(cancellationToken))
            {
                cancellationToken.ThrowIfCancellationRequested();

                var request = new RestRequest("ai/test-prompt", Method.Get).AddJsonBody(info);

                return (await client.IntelliPostAsync<AiRunTestPromptResponseApiModel>(request, cancellationToken))
                    ?? throw new NullReferenceException();
            }
        }))!;
    }



    /// <summary>
    /// Same steps, sent to "ai/feature-preflight".
    /// </summary>
    public async Task<AiFeaturePreflightResponseApiModel> GetFeaturePreflight(AiFeaturePreflightRequestApiModel info, CancellationToken cancellationToken = default)
    {
        if (info is null)
        {
            throw new ArgumentNullException(nameof(info));
        }


        return (await DoCallExceptionWrappedAsync(nameof(AiRestApiManager) + '.' + nameof(GetFeaturePreflight), async () =>
        {
            using (var client = await CreateAuthenticatedClientAsync(cancellationToken))
            {
                cancellationToken.ThrowIfCancellationRequested();

                var request = new RestRequest("ai/feature-preflight", Method.Get).AddJsonBody(info);

                return (await client.IntelliPostAsync<AiFeaturePreflightResponseApiModel>(request, cancellationToken))
                    ?? throw new NullReferenceException();
            }
        }))!;
    }



    /// <summary>
    /// Same steps, sent to "ai/image-alt-text".
    /// </summary>
    public async Task<AiGenerateImageAltTextResponseApiModel> GenerateImageAltText(AiGenerateImageAltTextRequestApiModel info, CancellationToken cancellationToken = default)
    {
        if (info is null)
        {
            throw new ArgumentNullException(nameof(info));
        }


        return (await DoCallExceptionWrappedAsync(nameof(AiRestApiManager) + '.' + nameof(GenerateImageAltText), async () =>
        {
            using (var client = await CreateAuthenticatedClientAsync(cancellationToken))
            {
                cancellationToken.ThrowIfCancellationRequested();

                var request = new RestRequest("ai/image-alt-text", Method.Get).AddJsonBody(info);

                return (await client.IntelliPostAsync<AiGenerateImageAltTextResponseApiModel>(request, cancellationToken))
                    ?? throw new NullReferenceException();
            }
        }))!;
    }
}
