namespace NorvoFen.RuntimeBusinessLogic.Publishing
{
	/// <summary>
	/// Which remote file or folder gets which permission mode (octal, e.g. "777").
	/// </summary>
	public sealed class ChmodInformation
	{
		public string Mode { get; set; }

		public string RemotePath { get; set; }
	}
}
