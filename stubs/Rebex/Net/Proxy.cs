// Stand-in for Rebex's proxy settings of the FTP client (FtpProxy) and of the SSH clients (Proxy).
using System.Net;

namespace Rebex.Net
{
    public enum FtpProxyType
    {
        None,
        Socks4,
        Socks4a,
        Socks5,
        HttpConnect
    }

    public class FtpProxy
    {
        public FtpProxyType ProxyType { get; set; }
        public string Host { get; set; }
        public int Port { get; set; } = 1080;
        public bool BypassProxyOnLocal { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
    }

    public enum ProxyType
    {
        None,
        Socks4,
        Socks4a,
        Socks5,
        HttpConnect
    }

    public enum ProxyAuthentication
    {
        Basic
    }

    public class Proxy
    {
        public ProxyType ProxyType { get; set; }
        public string Host { get; set; }
        public int Port { get; set; } = 1080;
        public bool BypassProxyOnLocal { get; set; }
        public ProxyAuthentication AuthenticationMethod { get; set; }
        public NetworkCredential Credentials { get; set; }
    }
}
