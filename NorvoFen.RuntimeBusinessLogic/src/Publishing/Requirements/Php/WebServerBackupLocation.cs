/*
 * Holds one backup folder on the web server.
 */
namespace NorvoFen.RuntimeBusinessLogic.Publishing.Requirements.Php
{
	public class WebServerBackupLocation
	{
		public string Folder { get; internal set; }
	}
}
