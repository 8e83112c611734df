// The project's own error of the legacy locking: an object, or a page below it, is locked by another user.
using System;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Locking
{
	[Serializable]
	public class LockException : Exception
	{
		public LockException(string message) : base(message)
		{
		}
	}
}
