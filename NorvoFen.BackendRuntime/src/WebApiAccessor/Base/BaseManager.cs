// The base of the backend's REST managers (missing from the first commit): the connection, the sign-in and the exception wrapper.
using NorvoFen.BackendRuntime.Helper;
using NorvoFen.BackendRuntime.WebApiAccessor.Internals;
using NorvoFen.BackendRuntime.WebApiAccessor.Models;
using RestSharp;
using RestSharp.Authenticators;

namespace NorvoFen.BackendRuntime.WebApiAccessor.Base;

/// <summary>
/// Each call signs in with the e-mail address and API key of the server information and gets a
/// client that sends the token it received.
/// </summary>
public abstract class BaseManager
{
    protected BaseManager(ServerInformation si)
    {
        Si = si ?? throw new ArgumentNullException(nameof(si));
    }

    protected ServerInformation Si { get; }

    /// <summary>
    /// The server information's URL, else the API address of BackendHelper (with its settings),
    /// and the API version below it.
    /// </summary>
    private string apiBaseUrl
    {
        get
        {
            var baseUrl = string.IsNullOrEmpty(Si.BaseUrl) ? BackendHelper.BaseUrlForApiCalls : Si.BaseUrl.TrimEnd('/');
            return baseUrl + "/v1.0/";
        }
    }

    private RestClient createClient(string token)
    {
        var options = new RestClientOptions(apiBaseUrl)
        {
            Proxy = Si.Proxy,
            Credentials = Si.Credentials,
            Authenticator = token == null ? null : new JwtAuthenticator(token)
        };
        if (Si.RequestTimeoutSeconds > 0)
        {
            options.Timeout = TimeSpan.FromSeconds(Si.RequestTimeoutSeconds);
        }

        return new RestClient(options);
    }

    private RestRequest createAuthenticateRequest()
    {
        return new RestRequest("user/authenticate", Method.Post).AddJsonBody(new AuthenticateRequestApiModel
        {
            UserName = string.IsNullOrEmpty(Si.EMail) ? BackendHelper.DefaultWebApiEMailForAuthentication : Si.EMail,
            Password = string.IsNullOrEmpty(Si.ApiKey) ? BackendHelper.DefaultWebApiKeyForAuthentication : Si.ApiKey
        });
    }

    protected RestClient CreateAuthenticatedClient()
    {
        using (var client = createClient(null))
        {
            var response = client.IntelliPost<AuthenticateResponseApiModel>(createAuthenticateRequest());
            return createClient(response?.Token);
        }
    }

    protected async Task<RestClient> CreateAuthenticatedClientAsync(CancellationToken cancellationToken = default)
    {
        using (var client = createClient(null))
        {
            var response = await client.IntelliPostAsync<AuthenticateResponseApiModel>(createAuthenticateRequest(), cancellationToken);
            return createClient(response?.Token);
        }
    }

    /// <summary>
    /// A failure is logged and thrown on with the call's name; a cancellation is thrown on as it is.
    /// </summary>
    protected T DoCallExceptionWrapped<T>(string callName, Func<T> call)
    {
        try
        {
            return call();
        }
        catch (Exception x) when (!(x is OperationCanceledException))
        {
            throw wrap(callName, x);
        }
    }

    protected async Task<T> DoCallExceptionWrappedAsync<T>(string callName, Func<Task<T>> call)
    {
        try
        {
            return await call();
        }
        catch (Exception x) when (!(x is OperationCanceledException))
        {
            throw wrap(callName, x);
        }
    }

    protected async Task DoCallExceptionWrappedAsync(string callName, Func<Task> call)
    {
        try
        {
            await call();
        }
        catch (Exception x) when (!(x is OperationCanceledException))
        {
            throw wrap(callName, x);
        }
    }

    private Exception wrap(string callName, Exception x)
    {
        var message = $"Error calling the backend in '{callName}': {x.Message}";
        Si.LoggingSink?.LogError(message);
        return new Exception(message, x);
    }
}
