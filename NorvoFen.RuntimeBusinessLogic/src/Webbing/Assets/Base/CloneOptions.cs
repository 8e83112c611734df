/*
 * Clone options where NoPhysicalFile is value 1 and None is 0.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Base
{
	public enum CloneOptions
	{
		None = 0x00,
		NoPhysicalFile = 0x01,
	}
}
