using System;

namespace NorvoFen.LicensingV12
{
	/// <summary>
	/// Thrown by the license keyer for a key that it can't verify, or for a value that the key
	/// doesn't hold.
	/// </summary>
	public class InvalidKeyException : Exception
	{
		public InvalidKeyException(string message)
			: base(message)
		{
		}
	}
}
