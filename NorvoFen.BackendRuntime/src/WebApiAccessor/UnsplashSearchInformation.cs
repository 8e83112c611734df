namespace NorvoFen.BackendRuntime.WebApiAccessor
{
	/// <summary>
	/// Information about an Unsplash image search.
	/// </summary>
	public sealed class UnsplashSearchInformation
	{
		/// <summary>
		/// Gets or sets the page number.
		/// </summary>
		public int Page { get; set; } = 1;

		/// <summary>
		/// Gets or sets the number of results per page.
		/// </summary>
		public int PerPage { get; set; } = 30;

		/// <summary>
		/// Gets or sets the search query.
		/// </summary>
		public string Query { get; set; }

		/// <summary>
		/// Gets or sets whether to cache the results.
		/// </summary>
		public bool Cache { get; set; } = true;

		/// <summary>
		/// Gets or sets the orientation filter.
		/// </summary>
		public string Orientation { get; set; }

		/// <summary>
		/// Gets or sets the order by field.
		/// </summary>
		public string OrderBy { get; set; }
	}
}
