/*
 * Wraps the server's stock-images routes (ping, categories, photos, search) in paired blocking and
 * asynchronous methods that all follow one shape. Each method creates a fresh authenticated client
 * inside DoCallExceptionWrapped or its async form. It then serializes a request model built from
 * the caller's information object as the JSON body, passes it to IntelliPost or IntelliPostAsync,
 * and copies the response model into a public result type. A null response becomes a
 * NullReferenceException inside the wrapper. Null lists in the response become empty lists, so
 * these results never carry a null collection.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using RestSharp;
using NorvoFen.BackendRuntime.WebApiAccessor.Base;
using NorvoFen.BackendRuntime.WebApiAccessor.Models;
using static NorvoFen.BackendRuntime.WebApiAccessor.Internals.RestSharpExtensions;

namespace NorvoFen.BackendRuntime.WebApiAccessor
{
	/// <summary>
	/// Keeps no fields of its own beyond what the base constructor takes from ServerInformation, so
	/// each call opens and disposes its own client and calls do not share client state.
	/// </summary>
	public sealed class StockImagesRestApiManager : BaseManager
	{
		public StockImagesRestApiManager(ServerInformation si) : base(si)
		{
		}

		public StockImagesPingResult PingSync(StockImagesPingInformation info)
		{
			// The check sits outside DoCallExceptionWrapped, so a null argument reaches the caller
			// directly as ArgumentNullException rather than passing through the wrapper.
			if (info == null)
			{
				throw new ArgumentNullException(nameof(info));
			}

			return DoCallExceptionWrapped("StockImagesRestApiManager.PingSync", () =>
			{
				// The using declaration disposes the client when the delegate returns or throws,
				// so no client outlives a single call.
				using var client = CreateAuthenticatedClient();
				// Only the license key goes into the body, using the same route and model as the
				// async Ping below.
				var request = new RestRequest("stock-images/ping", Method.Get).AddJsonBody(new Models.Helper.StockImagesPingRequestApiModel
				{
					LicenseKey = info.LicenseKey
				});
				// Because the throw happens inside the delegate, the wrapper sees it like any
				// other failure, and the field copies below never run against a null response.
				var result = client.IntelliPost<Models.Helper.StockImagesPingResponseApiModel>(request) ?? throw new NullReferenceException();
				// Copies five response fields into the public result type, so callers never handle
				// the API model itself.
				return new StockImagesPingResult
				{
					AllowMultiSelect = result.AllowMultiSelect,
					MinimumCharactersForSearch = result.MinimumCharactersForSearch,
					CanDownloadImages = result.CanDownloadImages,
					CanDownloadUnsplashImages = result.CanDownloadUnsplashImages,
					UnsplashAccessKey = result.UnsplashAccessKey
				};
			});
		}

		/// <summary>
		/// Async twin of PingSync with the same route, body and mapping; the token reaches both
		/// client creation and the request call.
		/// </summary>
		public async Task<StockImagesPingResult> Ping(StockImagesPingInformation info, CancellationToken cancellationToken = default)
		{
			if (info == null)
			{
				throw new ArgumentNullException(nameof(info));
			}

			return await DoCallExceptionWrappedAsync("StockImagesRestApiManager.Ping", async () =>
			{
				using var client = await CreateAuthenticatedClientAsync(cancellationToken);
				// Placed after client creation, so a cancellation requested while the client was
				// being made stops the call before any request is built or sent.
				cancellationToken.ThrowIfCancellationRequested();
				var request = new RestRequest("stock-images/ping", Method.Get).AddJsonBody(new Models.Helper.StockImagesPingRequestApiModel
				{
					LicenseKey = info.LicenseKey
				});
				var result = await client.IntelliPostAsync<Models.Helper.StockImagesPingResponseApiModel>(request, cancellationToken) ?? throw new NullReferenceException();
				return new StockImagesPingResult
				{
					AllowMultiSelect = result.AllowMultiSelect,
					MinimumCharactersForSearch = result.MinimumCharactersForSearch,
					CanDownloadImages = result.CanDownloadImages,
					CanDownloadUnsplashImages = result.CanDownloadUnsplashImages,
					UnsplashAccessKey = result.UnsplashAccessKey
				};
			});
		}

		public StockImagesCategoriesResult GetCategoriesSync(StockImagesCategoriesInformation info)
		{
			return DoCallExceptionWrapped("StockImagesRestApiManager.GetCategoriesSync", () =>
			{
				using var client = CreateAuthenticatedClient();
				var request = new RestRequest("stock-images/categories", Method.Get).AddJsonBody(new Models.Helper.StockImagesCategoriesRequestApiModel());
				var result = client.IntelliPost<Models.Helper.StockImagesCategoriesResponseApiModel>(request) ?? throw new NullReferenceException();
				// A null Categories list is replaced with an empty list, so callers can enumerate
				// without a null check.
				return new StockImagesCategoriesResult
				{
					Categories = result.Categories ?? new List<Models.Helper.StockImagesCategory>()
				};
			});
		}

		public async Task<StockImagesCategoriesResult> GetCategories(StockImagesCategoriesInformation info, CancellationToken cancellationToken = default)
		{
			return await DoCallExceptionWrappedAsync("StockImagesRestApiManager.GetCategories", async () =>
			{
				using var client = await CreateAuthenticatedClientAsync(cancellationToken);
				cancellationToken.ThrowIfCancellationRequested();
				var request = new RestRequest("stock-images/categories", Method.Get).AddJsonBody(new Models.Helper.StockImagesCategoriesRequestApiModel());
				var result = await client.IntelliPostAsync<Models.Helper.StockImagesCategoriesResponseApiModel>(request, cancellationToken) ?? throw new NullReferenceException();
				return new StockImagesCategoriesResult
				{
					Categories = result.Categories ?? new List<Models.Helper.StockImagesCategory>()
				};
			});
		}

		/// <summary>
		/// CategoryId, Page and PerPage are forwarded as given; no range checks happen here, so the
		/// server sees the caller's values.
		/// </summary>
		public StockImagesPhotosResult GetPhotosSync(StockImagesPhotosInformation info)
		{
			return DoCallExceptionWrapped("StockImagesRestApiManager.GetPhotosSync", () =>
			{
				using var client = CreateAuthenticatedClient();
				var request = new RestRequest("stock-images/photos", Method.Get).AddJsonBody(new Models.Helper.StockImagesPhotosRequestApiModel
				{
					CategoryId = info.CategoryId,
					Page = info.Page,
					PerPage = info.PerPage
				});
				var result = client.IntelliPost<Models.Helper.StockImagesPhotosResponseApiModel>(request) ?? throw new NullReferenceException();
				// Example: a response with Photos null, TotalPages 0 and Total 0 yields an empty
				// list with both counts 0; the counts are copied as returned and never recomputed
				// from the list.
				return new StockImagesPhotosResult
				{
					Photos = result.Photos ?? new List<Models.Helper.StockImagesPhoto>(),
					TotalPages = result.TotalPages,
					Total = result.Total
				};
			});
		}

		public async Task<StockImagesPhotosResult> GetPhotos(StockImagesPhotosInformation info, CancellationToken cancellationToken = default)
		{
			return await DoCallExceptionWrappedAsync("StockImagesRestApiManager.GetPhotos", async () =>
			{
				using var client = await CreateAuthenticatedClientAsync(cancellationToken);
				cancellationToken.ThrowIfCancellationRequested();
				var request = new RestRequest("stock-images/photos", Method.Get).AddJsonBody(new Models.Helper.StockImagesPhotosRequestApiModel
				{
					CategoryId = info.CategoryId,
					Page = info.Page,
					PerPage = info.PerPage
				});
				var result = await client.IntelliPostAsync<Models.Helper.StockImagesPhotosResponseApiModel>(request, cancellationToken) ?? throw new NullReferenceException();
				return new StockImagesPhotosResult
				{
					Photos = result.Photos ?? new List<Models.Helper.StockImagesPhoto>(),
					TotalPages = result.TotalPages,
					Total = result.Total
				};
			});
		}

		/// <summary>
		/// Sends Query together with Page and PerPage; the result mapping matches GetPhotosSync,
		/// including the empty-list fallback.
		/// </summary>
		public StockImagesSearchResult SearchPhotosSync(StockImagesSearchInformation info)
		{
			return DoCallExceptionWrapped("StockImagesRestApiManager.SearchPhotosSync", () =>
			{
				using var client = CreateAuthenticatedClient();
				var request = new RestRequest("stock-images/search", Method.Get).AddJsonBody(new Models.Helper.StockImagesSearchRequestApiModel
				{
					Page = info.Page,
					PerPage = info.PerPage,
					Query = info.Query
				});
				var result = client.IntelliPost<Models.Helper.StockImagesSearchResponseApiModel>(request) ?? throw new NullReferenceException();
				return new StockImagesSearchResult
				{
					Photos = result.Photos ?? new List<Models.Helper.StockImagesPhoto>(),
					TotalPages = result.TotalPages,
					Total = result.Total
				};
			});
		}

		/// <summary>
		/// Async twin of SearchPhotosSync; the token is checked once after client creation and then
		/// passed on to IntelliPostAsync.
		/// </summary>
		public async Task<StockImagesSearchResult> SearchPhotos(StockImagesSearchInformation info, CancellationToken cancellationToken = default)
		{
			return await DoCallExceptionWrappedAsync("StockImagesRestApiManager.SearchPhotos", async () =>
			{
				using var client = await CreateAuthenticatedClientAsync(cancellationToken);
				cancellationToken.ThrowIfCancellationRequested();
				var request = new RestRequest("stock-images/search", Method.Get).AddJsonBody(new Models.Helper.StockImagesSearchRequestApiModel
				{
					Page = info.Page,
					PerPage = info.PerPage,
					Query = info.Query
				});
				var result = await client.IntelliPostAsync<Models.Helper.StockImagesSearchResponseApiModel>(request, cancellationToken) ?? throw new NullReferenceException();
				return new StockImagesSearchResult
				{
					Photos = result.Photos ?? new List<Models.Helper.StockImagesPhoto>(),
					TotalPages = result.TotalPages,
					Total = result.Total
				};
			});
		}
	}
}
