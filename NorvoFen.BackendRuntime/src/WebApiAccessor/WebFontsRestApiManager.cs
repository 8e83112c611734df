/*
 * Wraps two web-fonts routes in blocking and asynchronous pairs and returns the server's API
 * models directly, with no mapping. The JSON listing call sends no body and goes through
 * IntelliGet, while the download call serializes the caller's request model as the body and goes
 * through IntelliPost. Every method creates and disposes its own client inside the exception
 * wrapper and turns a null response into NullReferenceException.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using RestSharp;
using NorvoFen.BackendRuntime.WebApiAccessor.Base;
using NorvoFen.BackendRuntime.WebApiAccessor.Models;
using NorvoFen.BackendRuntime.WebApiAccessor.Models.WebFonts;
using static NorvoFen.BackendRuntime.WebApiAccessor.Internals.RestSharpExtensions;

namespace NorvoFen.BackendRuntime.WebApiAccessor
{
	public sealed class WebFontsRestApiManager : BaseManager
	{
		public WebFontsRestApiManager(ServerInformation si) : base(si)
		{
		}

		/// <summary>
		/// Takes no input, so there is nothing to validate before entering the wrapper.
		/// </summary>
		public WebFontsJsonResponseApiModel GetJsonSync()
		{
			return DoCallExceptionWrapped("WebFontsRestApiManager.GetJsonSync", () =>
			{
				using var client = CreateAuthenticatedClient();
				var request = new RestRequest("web-fonts/json", Method.Get);
				return client.IntelliGet<WebFontsJsonResponseApiModel>(request) ?? throw new NullReferenceException();
			});
		}

		public async Task<WebFontsJsonResponseApiModel> GetJson(CancellationToken cancellationToken = default)
		{
			return await DoCallExceptionWrappedAsync("WebFontsRestApiManager.GetJson", async () =>
			{
				using var client = await CreateAuthenticatedClientAsync(cancellationToken);
				cancellationToken.ThrowIfCancellationRequested();
				var request = new RestRequest("web-fonts/json", Method.Get);
				return await client.IntelliGetAsync<WebFontsJsonResponseApiModel>(request, cancellationToken) ?? throw new NullReferenceException();
			});
		}

		public WebFontsDownloadResponseApiModel DownloadFileSync(WebFontsDownloadRequestApiModel info)
		{
			// Validated outside the wrapper, so a null model surfaces directly as
			// ArgumentNullException.
			if (info == null)
			{
				throw new ArgumentNullException(nameof(info));
			}

			return DoCallExceptionWrapped("WebFontsRestApiManager.DownloadFileSync", () =>
			{
				using var client = CreateAuthenticatedClient();
				// The request model goes out unchanged as the JSON body, and the response model is
				// returned to the caller without copying.
				var request = new RestRequest("web-fonts/download", Method.Get).AddJsonBody(info);
				return client.IntelliPost<WebFontsDownloadResponseApiModel>(request) ?? throw new NullReferenceException();
			});
		}

		public async Task<WebFontsDownloadResponseApiModel> DownloadFile(WebFontsDownloadRequestApiModel info, CancellationToken cancellationToken = default)
		{
			if (info == null)
			{
				throw new ArgumentNullException(nameof(info));
			}

			return await DoCallExceptionWrappedAsync("WebFontsRestApiManager.DownloadFile", async () =>
			{
				using var client = await CreateAuthenticatedClientAsync(cancellationToken);
				// Cancellation is checked once after client creation; after that the token is only
				// handed to IntelliPostAsync.
				cancellationToken.ThrowIfCancellationRequested();
				var request = new RestRequest("web-fonts/download", Method.Get).AddJsonBody(info);
				return await client.IntelliPostAsync<WebFontsDownloadResponseApiModel>(request, cancellationToken) ?? throw new NullReferenceException();
			});
		}
	}
}
