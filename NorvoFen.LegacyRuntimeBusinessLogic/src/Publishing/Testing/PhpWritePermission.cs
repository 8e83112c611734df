/*
 * Holds one folder name, settable only within this assembly.
 */
namespace NorvoFen.LegacyRuntimeBusinessLogic.Publishing.Testing
{
	public class PhpWritePermission
	{


		public string Folder
		{
			get; internal set;
		}

	}
}
