// The backend's RestSharp calls (missing from the first commit): every call is sent as a POST (or a GET without a body) and a failed one throws.
using System.Net.Http;
using RestSharp;

namespace NorvoFen.BackendRuntime.WebApiAccessor.Internals;

public static class RestSharpExtensions
{
    public static T IntelliPost<T>(this RestClient client, RestRequest request)
    {
        request.Method = Method.Post;
        return checkResponse(client.Execute<T>(request)).Data;
    }

    public static RestResponse IntelliPost(this RestClient client, RestRequest request)
    {
        request.Method = Method.Post;
        return checkResponse(client.Execute(request));
    }

    public static async Task<T> IntelliPostAsync<T>(this RestClient client, RestRequest request, CancellationToken cancellationToken = default)
    {
        request.Method = Method.Post;
        return checkResponse(await client.ExecuteAsync<T>(request, cancellationToken)).Data;
    }

    public static async Task<RestResponse> IntelliPostAsync(this RestClient client, RestRequest request, CancellationToken cancellationToken = default)
    {
        request.Method = Method.Post;
        return checkResponse(await client.ExecuteAsync(request, cancellationToken));
    }

    public static T IntelliGet<T>(this RestClient client, RestRequest request)
    {
        request.Method = Method.Get;
        return checkResponse(client.Execute<T>(request)).Data;
    }

    public static async Task<T> IntelliGetAsync<T>(this RestClient client, RestRequest request, CancellationToken cancellationToken = default)
    {
        request.Method = Method.Get;
        return checkResponse(await client.ExecuteAsync<T>(request, cancellationToken)).Data;
    }

    /// <summary>
    /// A response that failed throws with the server's status and text; a cancelled one throws its cancellation.
    /// </summary>
    private static TResponse checkResponse<TResponse>(TResponse response) where TResponse : RestResponse
    {
        if (response.IsSuccessful)
        {
            return response;
        }

        if (response.ErrorException is OperationCanceledException cancelled)
        {
            throw cancelled;
        }

        var text = string.IsNullOrEmpty(response.Content) ? response.ErrorMessage : response.Content;
        throw new HttpRequestException(
            $"{response.Request.Method} {response.ResponseUri}: {(int)response.StatusCode} {response.StatusCode}: {text}",
            response.ErrorException);
    }
}
