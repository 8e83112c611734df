/*
 * One page of listed photos, with TotalPages and Total as the server reported them.
 */
using System.Collections.Generic;
using NorvoFen.BackendRuntime.WebApiAccessor.Models.Helper;

namespace NorvoFen.BackendRuntime.WebApiAccessor
{
	public sealed class UnsplashPhotosResult
	{
		public List<UnsplashPhoto> Photos { get; set; }

		public int TotalPages { get; set; }

		public int Total { get; set; }
	}
}
