/*
 * Names one folder that PHP needs to write into.
 */
namespace NorvoFen.RuntimeBusinessLogic.Publishing.Testing
{
	public class PhpWritePermission
	{
		public string Folder { get; internal set; }
	}
}
