/*
 * Wraps a Rebex SSH private key, loaded from a byte array, a stream or a file path together with
 * its password, and exposes that key only inside the assembly, where the SFTP login uses it.
 */
using System.IO;
using Rebex.Net;

namespace SyvaZa.Runtime.Configuration
{
	public class ZetaSshPrivateKey
	{
		#region Fields

		private readonly SshPrivateKey _privateKey;

		#endregion
		#region Constructors and Destructors

		public ZetaSshPrivateKey(byte[] data, string password)
		{
			this._privateKey = new SshPrivateKey(data, password);
		}

		public ZetaSshPrivateKey(Stream input, string password)
		{
			this._privateKey = new SshPrivateKey(input, password);
		}

		public ZetaSshPrivateKey(string path, string password)
		{
			this._privateKey = new SshPrivateKey(path, password);
		}

		#endregion

		#region Internal

		internal SshPrivateKey PrivateKey
		{
			get
			{
				return this._privateKey;
			}
		}

		#endregion
	}
}
