namespace SyvaZa.Runtime.Protocols.FtpProtocol
{
	public class FtpTlsSettings
	{
		/// <summary>
		/// Defaults to explicit TLS, secure cipher suites, TLS 1.2 and no key file.
		/// </summary>
		public FtpTlsSettings()
		{
			SecurityType = FtpSecurity.Explicit;
			AllowedCipherSuites = TlsCipherSuite.Secure;
			TlsVersion = TlsVersion.TLS12;
			KeyFilePath = string.Empty;
		}

		public FtpSecurity SecurityType { get; set; }
		public TlsCipherSuite AllowedCipherSuites { get; set; }
		public TlsVersion TlsVersion { get; set; }
		public string KeyFilePath { get; set; }
		/// <summary>
		/// Virtual so a derived type can supply the passphrase another way.
		/// </summary>
		public virtual string KeyFilePassphrase { get; set; }
	}
}
