namespace NorvoFen.LegacyRuntimeBase.Sys
{
	/// <summary>
	/// The types of HTTP redirects that can be sent
	/// </summary>
	public enum RedirectMethod
	{
		/// <summary>
		/// Redirect to the URI temporarily.
		/// </summary>
		Temporary,
		/// <summary>
		/// Redirect to the URI with an HTTP 301 response (Object Moved Permanently).
		/// </summary>
		Permanent
	}
}
