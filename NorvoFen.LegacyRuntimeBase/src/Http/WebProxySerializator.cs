using System;
using System.Net;

namespace NorvoFen.LegacyRuntimeBase.Http
{
	/// <summary>
	/// The serializable form of a proxy setting (StringHelper.SerializeToString keeps it in the
	/// project settings): address, bypass rules and credentials of a <see cref="System.Net.WebProxy"/>.
	/// </summary>
	[Serializable]
	public class WebProxySerializator
	{
		private readonly string _address;
		private readonly string[] _bypassList;
		private readonly bool _bypassProxyOnLocal;
		private readonly bool _useDefaultCredentials;
		private readonly string _userName;
		private readonly string _password;
		private readonly string _domain;

		public WebProxySerializator(IWebProxy webProxy)
		{
			var proxy = webProxy as System.Net.WebProxy;
			if (proxy == null || proxy.Address == null)
			{
				return;
			}

			_address = proxy.Address.ToString();
			_bypassList = proxy.BypassList;
			_bypassProxyOnLocal = proxy.BypassProxyOnLocal;
			_useDefaultCredentials = proxy.UseDefaultCredentials;
			var credential = proxy.Credentials as NetworkCredential;
			if (credential != null && !_useDefaultCredentials)
			{
				_userName = credential.UserName;
				_password = credential.Password;
				_domain = credential.Domain;
			}
		}

		/// <summary>
		/// Null when no proxy address was kept.
		/// </summary>
		public IWebProxy WebProxy
		{
			get
			{
				if (_address == null)
				{
					return null;
				}

				var proxy = new System.Net.WebProxy(_address, _bypassProxyOnLocal, _bypassList)
				{
					UseDefaultCredentials = _useDefaultCredentials
				};
				if (_userName != null)
				{
					proxy.Credentials = new NetworkCredential(_userName, _password, _domain);
				}
				return proxy;
			}
		}
	}
}
