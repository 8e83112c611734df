// Stand-in for Rebex's certificate chain: a client certificate loaded from a PFX file.
using System.Security.Cryptography.X509Certificates;

namespace Rebex.Security.Certificates
{
    public class CertificateChain
    {
        private CertificateChain(X509Certificate2 leaf)
        {
            LeafCertificate = leaf;
        }

        public X509Certificate2 LeafCertificate { get; }

        public static CertificateChain LoadPfx(string path, string password) => new CertificateChain(new X509Certificate2(path, password));
    }
}
