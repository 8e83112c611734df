/*
 * Exposes a web proxy and runs a parameterless delegate inside the implementation's proxy
 * handling.
 */
using System.Net;
using NorvoFen.RuntimeBusinessLogic.Layouts.Scopes;

namespace NorvoFen.RuntimeBusinessLogic.Publishing.Testing
{
	public interface IWebRequestAbstractor
	{
		IWebProxy WebProxy { get; }
		void DoProxyProtect(ProxyProtecteeDelegate protectee);
	}

	public delegate void ProxyProtecteeDelegate();	
}
