/*
 * Carries one folder path, which can only be set from inside this assembly.
 */
namespace NorvoFen.RuntimeBusinessLogic.Publishing.Testing
{
	public class PhpBackupLocation
	{
		public string Folder { get; internal set; }
	}
}
