/*
 * Supplies a fixed web address through IWwwAddressHolder: reading returns the constructor value,
 * and the explicitly implemented setter always throws NotImplementedException.
 */
using System;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Publishing.Testing
{
	public sealed class SimpleWwwAddressHolder : IWwwAddressHolder
	{
		private readonly string _wwwAddress;

		public SimpleWwwAddressHolder(string wwwAddress)
		{
			_wwwAddress = wwwAddress;
		}

		#region IWwwAddressHolder Members

		string IWwwAddressHolder.WwwAddress
		{
			get { return _wwwAddress; }
			set { throw new NotImplementedException("Setting WWW address is not supported by this class."); }
		}

		#endregion
	}
}
