// Part of the Rebex stand-in: builds SSH.NET's connection settings for the Sftp and Scp stand-ins.
using System;
using System.Linq;
using System.Net;
using Renci.SshNet;

namespace Rebex.Net
{
    internal static class SshLogin
    {
        /// <summary>
        /// Password and keyboard-interactive login (whose prompts go to <paramref name="onRequest"/>),
        /// or public-key login when a key is given; the proxy is used unless it is bypassed for a
        /// local server.
        /// </summary>
        public static ConnectionInfo Create(string host, int port, string userName, string password, SshPrivateKey key, Proxy proxy,
            Action<SshAuthenticationRequestEventArgs> onRequest, Action<string> onBanner)
        {
            AuthenticationMethod[] methods;
            if (key != null)
            {
                methods = new AuthenticationMethod[] { new PrivateKeyAuthenticationMethod(userName, key.KeyFile) };
            }
            else
            {
                var interactive = new KeyboardInteractiveAuthenticationMethod(userName);
                interactive.AuthenticationPrompt += (sender, e) =>
                {
                    var prompts = e.Prompts.ToList();
                    var args = new SshAuthenticationRequestEventArgs
                    {
                        Name = e.Username,
                        Instructions = e.Instruction,
                        Items = prompts.Select(p => new SshAuthenticationRequestItem { Prompt = p.Request, IsSecret = !p.IsEchoed }).ToList()
                    };
                    onRequest(args);
                    for (int index = 0; index < prompts.Count; index++) prompts[index].Response = args.Items[index].Response;
                };
                methods = new AuthenticationMethod[] { new PasswordAuthenticationMethod(userName, password ?? string.Empty), interactive };
            }
            ConnectionInfo info;
            IPAddress address;
            bool local = IPAddress.TryParse(host, out address) ? IPAddress.IsLoopback(address) : host.IndexOf('.') < 0;
            if (proxy == null || proxy.ProxyType == ProxyType.None || (proxy.BypassProxyOnLocal && local))
            {
                info = new ConnectionInfo(host, port, userName, methods);
            }
            else
            {
                var type = proxy.ProxyType == ProxyType.Socks5 ? ProxyTypes.Socks5 :
                    proxy.ProxyType == ProxyType.HttpConnect ? ProxyTypes.Http : ProxyTypes.Socks4;
                info = new ConnectionInfo(host, port, userName, type, proxy.Host, proxy.Port,
                    proxy.Credentials?.UserName, proxy.Credentials?.Password, methods);
            }
            info.AuthenticationBanner += (sender, e) => onBanner(e.BannerMessage);
            return info;
        }
    }
}
