/*
 * Object kinds numbered 0 to 6, from unknown to project folder.
 */
using NorvoFen.RuntimeBase.Localization;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Misc
{
	public enum ObjectType
	{
		Unknown = 0,
		Page = 1,
		Article = 2,
		Image = 3,
		File = 4,
		Folder = 5,
		ProjectFolder = 6,
	}
}
