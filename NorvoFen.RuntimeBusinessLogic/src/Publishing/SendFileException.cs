using System;

namespace NorvoFen.RuntimeBusinessLogic.Publishing
{
	/// <summary>
	/// A transfer of several files that stopped part way; names the files that did reach the server.
	/// </summary>
	public sealed class SendFileException : Exception
	{
		public SendFileException(string message, string[] alreadyProcessedFiles, Exception innerException = null)
			: base(message, innerException)
		{
			AlreadyProcessedFiles = alreadyProcessedFiles;
		}

		public string[] AlreadyProcessedFiles { get; }
	}
}
