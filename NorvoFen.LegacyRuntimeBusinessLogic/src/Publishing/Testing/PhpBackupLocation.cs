/*
 * Carries one folder path; instances are built from the required PHP write-permission folders.
 */
namespace NorvoFen.LegacyRuntimeBusinessLogic.Publishing.Testing
{
	public class PhpBackupLocation
	{
		public string Folder { get; internal set; }
	}
}
