/*
 * Exposes a proxy and the host, and takes a parameterless delegate, declared here, through
 * DoProxyProtect.
 */
using System.Net;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Publishing.Testing
{
    public delegate void ProxyProtecteeDelegate();

    public interface IWebRequestAbstractor
    {
        IWebProxy WebProxy { get; }

        IRuntimeBusinessLogicHost Host { get; }

        void DoProxyProtect(ProxyProtecteeDelegate protectee);
    }
}
