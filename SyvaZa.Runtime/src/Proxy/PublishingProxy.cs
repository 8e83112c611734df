using System;
using System.Collections.Generic;
using System.Net;
using System.Text;

namespace SyvaZa.Runtime.Proxy
{
	/// <summary>
	/// Proxy server data.
	/// </summary>
	public class PublishingProxy
	{
		/// <summary>
		/// Initializes an instance of the <see cref="PublishingProxy"/>.
		/// </summary>
		public PublishingProxy()
		{
			// BypassList has a private setter, so callers can only change this list's contents. It
			// is never null.
			BypassList = new List<string>();
			// Encoding.Default is the system ANSI code page, so the result depends on the machine.
			Encoding = Encoding.Default;
			Type = ProxyType.None;
		}

		/// <summary>
		/// Gets a value indicating whether this instance is empty.
		/// </summary>
		/// <value><c>true</c> if this instance is empty; otherwise, <c>false</c>.</value>
		public bool IsEmpty
		{
			get
			{
				// A proxy with a type but no host counts as empty, the same as ProxyType.None.
				return Type == ProxyType.None || String.IsNullOrEmpty(Host);
			}
		}

		/// <summary>
		/// Gets or sets the type of the proxy.
		/// </summary>
		/// <value>The type of the proxy.</value>
		public ProxyType Type { get; set; }

		/// <summary>
		/// Gets or sets the host.
		/// </summary>
		/// <value>The host.</value>
		public string Host { get; set; }

		/// <summary>
		/// Gets or sets the port.
		/// </summary>
		/// <value>The port.</value>
		public int Port { get; set; }

		/// <summary>
		/// Gets or sets the Name of the domain.
		/// </summary>
		/// <value>The Name of the domain.</value>
		public string DomainName { get; set; }

		/// <summary>
		/// Gets or sets the name of the user.
		/// </summary>
		/// <value>The name of the user.</value>
		public string UserName { get; set; }

		/// <summary>
		/// Gets or sets the password.
		/// </summary>
		/// <value>The password.</value>
		public string Password { get; set; }


		/// <summary>
		/// Gets or sets a value indicating whether to [bypass proxy on local].
		/// </summary>
		/// <value>
		/// 	<c>true</c> if [bypass proxy on local]; otherwise, <c>false</c>.
		/// </value>
		public bool BypassProxyOnLocal { get; set; }

		/// <summary>
		/// Gets or sets the encoding.
		/// </summary>
		/// <value>The encoding.</value>
		public Encoding Encoding { get; set; }

		/// <summary>
		/// Gets the bypass list.
		/// </summary>
		/// <value>The bypass list.</value>
		public List<string> BypassList { get; private set; }

		/// <summary>
		/// Gets the Rebex FTP proxy.
		/// </summary>
		/// <value>The Rebex FTP proxy.</value>
		public Rebex.Net.FtpProxy RebexFtpProxy
		{
			get
			{
				Rebex.Net.FtpProxy proxy = new Rebex.Net.FtpProxy
				{
					Host = Host,
					BypassProxyOnLocal = BypassProxyOnLocal,
					UserName = UserName,
					Password = Password
				};
				switch (Type)
				{
					case ProxyType.None:
						proxy.ProxyType = Rebex.Net.FtpProxyType.None;
						break;
					case ProxyType.Socks4:
						proxy.ProxyType = Rebex.Net.FtpProxyType.Socks4;
						break;
					case ProxyType.Socks5:
						proxy.ProxyType = Rebex.Net.FtpProxyType.Socks5;
						break;
					case ProxyType.Http:
						proxy.ProxyType = Rebex.Net.FtpProxyType.HttpConnect;
						break;
					case ProxyType.Socks4A:
						proxy.ProxyType = Rebex.Net.FtpProxyType.Socks4a;
						break;
					default:
						// A ProxyType value without a case here throws on every read of this
						// property, so each new enum member must be mapped in both getters.
						throw new ArgumentOutOfRangeException();
				}
				// Port is copied only when it is not 0, 21 or 22, so the FtpProxy keeps its own
				// default port in those cases. 0 means unset, and 21 and 22 look like FTP and SSH
				// server ports, not proxy ports. A stored 8080 is passed on, while a stored 21
				// falls back to the default.
				if (Port != 0 && Port != 21 && Port != 22) proxy.Port = Port;
				return proxy;
			}
		}

		/// <summary>
		/// Gets the Rebex SSH+/SFTP proxy.
		/// </summary>
		/// <value>The Rebex SFTP proxy.</value>
		public Rebex.Net.Proxy RebexSftpProxy
		{
			get
			{
				// The credentials are always wrapped in a NetworkCredential with Basic
				// authentication, even when UserName and Password are null or the type is None.
				Rebex.Net.Proxy proxy = new Rebex.Net.Proxy
				{
					Host = Host,
					BypassProxyOnLocal = BypassProxyOnLocal,
					AuthenticationMethod = Rebex.Net.ProxyAuthentication.Basic,
					Credentials = new NetworkCredential(UserName, Password)
				};
				switch (Type)
				{
					case ProxyType.None:
						proxy.ProxyType = Rebex.Net.ProxyType.None;
						break;
					case ProxyType.Socks4:
						proxy.ProxyType = Rebex.Net.ProxyType.Socks4;
						break;
					case ProxyType.Socks5:
						proxy.ProxyType = Rebex.Net.ProxyType.Socks5;
						break;
					case ProxyType.Http:
						proxy.ProxyType = Rebex.Net.ProxyType.HttpConnect;
						break;
					case ProxyType.Socks4A:
						proxy.ProxyType = Rebex.Net.ProxyType.Socks4a;
						break;
					default:
						throw new ArgumentOutOfRangeException();
				}
				// This uses the same port rule as the FTP proxy, so 0, 21 and 22 leave the Rebex
				// default port in place.
				if (Port != 0 && Port != 21 && Port != 22) proxy.Port = Port;
				return proxy;
			}
		}
	}
}
