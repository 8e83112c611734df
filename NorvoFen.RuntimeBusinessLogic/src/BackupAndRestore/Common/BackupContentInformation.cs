/*
 * Declares an empty internal sealed class with no members.
 */
namespace NorvoFen.RuntimeBusinessLogic.BackupAndRestore.Common
{
	internal sealed class BackupContentInformation
	{
	}
}
