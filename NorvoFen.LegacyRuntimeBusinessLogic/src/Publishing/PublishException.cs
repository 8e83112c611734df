// The project's own error of the legacy publishing (PublishEngineManager throws it when the account data is invalid).
using System;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Publishing
{
	[Serializable]
	public class PublishException : Exception
	{
		public PublishException(string message) : base(message)
		{
		}
	}
}
