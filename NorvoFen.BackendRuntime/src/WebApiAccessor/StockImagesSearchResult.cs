/*
 * Holds one page of search photos, with TotalPages and Total copied straight from the server's
 * response.
 */
using System.Collections.Generic;
using NorvoFen.BackendRuntime.WebApiAccessor.Models.Helper;

namespace NorvoFen.BackendRuntime.WebApiAccessor
{
	public sealed class StockImagesSearchResult
	{
		public List<StockImagesPhoto> Photos { get; set; }

		public int TotalPages { get; set; }

		public int Total { get; set; }
	}
}
