/*
 * Names one folder that an app needs PHP to write into.
 */
namespace NorvoFen.RuntimeBusinessLogic.Publishing.Requirements.Php
{
	public sealed class WebServerPhpWritePermission
	{
		public string Folder { get; internal set; }
	}
}
