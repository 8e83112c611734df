/*
 * Exposes one public entry, GetOrSearchPhotos, which picks between the unsplash/photos listing
 * route and the unsplash/search route depending on whether a query was given. Both private helpers
 * open their own authenticated client, send the mapped request model as the JSON body through
 * IntelliPostAsync, and replace a null photo list with an empty one. The listing result is
 * repackaged into UnsplashSearchResult, so callers get one result type either way.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using RestSharp;
using NorvoFen.BackendRuntime.WebApiAccessor.Base;
using NorvoFen.BackendRuntime.WebApiAccessor.Models;
using static NorvoFen.BackendRuntime.WebApiAccessor.Internals.RestSharpExtensions;

namespace NorvoFen.BackendRuntime.WebApiAccessor
{
	public sealed class UnsplashRestApiManager : BaseManager
	{
		public UnsplashRestApiManager(ServerInformation si) : base(si)
		{
		}

		/// <summary>
		/// Runs inside its own wrapper while each helper wraps again, so a failure passes through
		/// two DoCallExceptionWrappedAsync layers.
		/// </summary>
		public async Task<UnsplashSearchResult> GetOrSearchPhotos(UnsplashSearchInformation info, CancellationToken cancellationToken = default)
		{
			return await DoCallExceptionWrappedAsync("UnsplashRestApiManager.GetOrSearchPhotos", async () =>
			{
				// Example: a Query of null, "" or "   " takes the listing branch, and "cats" goes
				// to search. Orientation is not copied into the listing request, so it only
				// affects searches.
				if (string.IsNullOrWhiteSpace(info.Query))
				{
					var photos = await GetPhotos(new UnsplashPhotosInformation
					{
						Page = info.Page,
						PerPage = info.PerPage,
						OrderBy = info.OrderBy,
						Cache = info.Cache
					}, cancellationToken);
					// The photo list instance is handed on as is; it is already non-null coming
					// out of GetPhotos.
					return new UnsplashSearchResult
					{
						Photos = photos.Photos,
						Total = photos.Total,
						TotalPages = photos.TotalPages
					};
				}
				else
				{
					return await SearchPhotos(info, cancellationToken);
				}
			});
		}

		private async Task<UnsplashPhotosResult> GetPhotos(UnsplashPhotosInformation info, CancellationToken cancellationToken = default)
		{
			return await DoCallExceptionWrappedAsync("UnsplashRestApiManager.GetPhotos", async () =>
			{
				using var client = await CreateAuthenticatedClientAsync(cancellationToken);
				cancellationToken.ThrowIfCancellationRequested();
				var request = new RestRequest("unsplash/photos", Method.Get).AddJsonBody(new Models.Helper.UnsplashPhotosRequestApiModel
				{
					Page = info.Page,
					PerPage = info.PerPage,
					OrderBy = info.OrderBy,
					Cache = info.Cache
				});
				var result = await client.IntelliPostAsync<Models.Helper.UnsplashPhotosResponseApiModel>(request, cancellationToken) ?? throw new System.NullReferenceException();
				return new UnsplashPhotosResult
				{
					Photos = result.Photos ?? new List<Models.Helper.UnsplashPhoto>(),
					TotalPages = result.TotalPages,
					Total = result.Total
				};
			});
		}

		private async Task<UnsplashSearchResult> SearchPhotos(UnsplashSearchInformation info, CancellationToken cancellationToken = default)
		{
			return await DoCallExceptionWrappedAsync("UnsplashRestApiManager.SearchPhotos", async () =>
			{
				using var client = await CreateAuthenticatedClientAsync(cancellationToken);
				cancellationToken.ThrowIfCancellationRequested();
				var request = new RestRequest("unsplash/search", Method.Get).AddJsonBody(new Models.Helper.UnsplashSearchRequestApiModel
				{
					Page = info.Page,
					PerPage = info.PerPage,
					Query = info.Query,
					Cache = info.Cache,
					OrderBy = info.OrderBy,
					Orientation = info.Orientation
				});
				var result = await client.IntelliPostAsync<Models.Helper.UnsplashSearchResponseApiModel>(request, cancellationToken) ?? throw new System.NullReferenceException();
				return new UnsplashSearchResult
				{
					Photos = result.Photos ?? new List<Models.Helper.UnsplashPhoto>(),
					TotalPages = result.TotalPages,
					Total = result.Total
				};
			});
		}
	}
}
