// Stand-in for Rebex's TLS settings: versions, cipher suites, server certificate check and client certificate.
using System;
using System.Net.Security;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using Rebex.Security.Certificates;

namespace Rebex.Net
{
    [Flags]
    public enum TlsVersion
    {
        None = 0,
        SSL30 = 1,
        TLS10 = 2,
        TLS11 = 4,
        TLS12 = 8,
        /// <summary>
        /// Every version: the platform chooses the best that both sides speak.
        /// </summary>
        Any = SSL30 | TLS10 | TLS11
    }

    public enum TlsCipherSuite
    {
        Secure,
        All
    }

    public class TlsParameters
    {
        public string CommonName { get; set; }
        /// <summary>
        /// Kept for the caller; the platform's TLS stack picks the suites.
        /// </summary>
        public TlsCipherSuite AllowedSuites { get; set; }
        public TlsVersion Version { get; set; } = TlsVersion.Any;
        public CertificateVerifier CertificateVerifier { get; set; } = CertificateVerifier.Default;
        public CertificateRequestHandler CertificateRequestHandler { get; set; }

        internal SslProtocols SslProtocols
        {
            get
            {
                if (Version == TlsVersion.Any) return SslProtocols.None;
                var protocols = SslProtocols.None;
#pragma warning disable CS0618
                if ((Version & TlsVersion.SSL30) != 0) protocols |= SslProtocols.Ssl3;
#pragma warning restore CS0618
                if ((Version & TlsVersion.TLS10) != 0) protocols |= SslProtocols.Tls;
                if ((Version & TlsVersion.TLS11) != 0) protocols |= SslProtocols.Tls11;
                if ((Version & TlsVersion.TLS12) != 0) protocols |= SslProtocols.Tls12;
                return protocols;
            }
        }
    }

    /// <summary>
    /// Decides whether the server's certificate is accepted.
    /// </summary>
    public class CertificateVerifier
    {
        /// <summary>
        /// Accepts a certificate whose chain the machine trusts and whose name matches the host.
        /// </summary>
        public static readonly CertificateVerifier Default = new CertificateVerifier();

        public virtual bool Verify(X509Certificate certificate, SslPolicyErrors errors) => errors == SslPolicyErrors.None;
    }

    /// <summary>
    /// Supplies the client certificate when the server asks for one.
    /// </summary>
    public class CertificateRequestHandler
    {
        /// <summary>
        /// Searches the user's certificate store (none is sent when the store has no match).
        /// </summary>
        public static readonly CertificateRequestHandler StoreSearch = new CertificateRequestHandler(null);

        private CertificateRequestHandler(CertificateChain chain)
        {
            Chain = chain;
        }

        internal CertificateChain Chain { get; }

        public static CertificateRequestHandler CreateRequestHandler(CertificateChain chain) => new CertificateRequestHandler(chain);
    }
}
