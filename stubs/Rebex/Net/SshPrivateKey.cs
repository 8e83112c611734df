// Stand-in for Rebex's SSH private key: an OpenSSH/PEM key file read by SSH.NET.
using System.IO;
using Renci.SshNet;

namespace Rebex.Net
{
    public class SshPrivateKey
    {
        public SshPrivateKey(byte[] data, string password)
            : this(new MemoryStream(data), password)
        {
        }

        public SshPrivateKey(Stream input, string password)
        {
            KeyFile = string.IsNullOrEmpty(password) ? new PrivateKeyFile(input) : new PrivateKeyFile(input, password);
        }

        public SshPrivateKey(string path, string password)
        {
            KeyFile = string.IsNullOrEmpty(password) ? new PrivateKeyFile(path) : new PrivateKeyFile(path, password);
        }

        internal PrivateKeyFile KeyFile { get; }
    }
}
