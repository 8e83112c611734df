namespace NorvoFen.RuntimeBase.Code.Sys {
	/// <summary>
	/// Defines the usage of proxy servers
	/// </summary>
	public enum WebProxyUsage {
		/// <summary>
		/// No proxy server is used
		/// </summary>
		NoProxy,
		/// <summary>
		/// A custom proxy server is used
		/// </summary>
		CustomProxy,
		/// <summary>
		/// The default proxy server is used
		/// </summary>
		DefaultProxy
	}
}
