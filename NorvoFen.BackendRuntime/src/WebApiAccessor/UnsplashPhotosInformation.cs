/*
 * Listing options defaulting to page 1, 30 per page, order "latest" and caching on.
 */
namespace NorvoFen.BackendRuntime.WebApiAccessor
{
	public sealed class UnsplashPhotosInformation
	{
		public int Page { get; set; } = 1;

		public int PerPage { get; set; } = 30;

		public string OrderBy { get; set; } = "latest";

		public bool Cache { get; set; } = true;
	}
}
