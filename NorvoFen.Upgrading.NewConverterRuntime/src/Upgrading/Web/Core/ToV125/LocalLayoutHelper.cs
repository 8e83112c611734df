/*
 * Reports whether a folder named layoutFolderName exists under the project root's Layouts
 * directory; a null project or an empty name returns false before any folder is checked.
 */
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using ZetaLongPaths;

namespace NorvoFen.Upgrading.NewConverterRuntime.Upgrading.Web.Core.ToV125
{
	public static class LocalLayoutHelper
	{
		public static bool IsLocalLayout(WebProject webProject, string layoutFolderName)
		{
			if (webProject == null)
			{
				return false;
			}

			if (string.IsNullOrEmpty(layoutFolderName))
			{
				return false;
			}

			var localLayoutsFolder = webProject.SettingsGeneral.TryGetProjectRoot()
				.CombineDirectory("Layouts");

			var localLayout = localLayoutsFolder.CombineDirectory(layoutFolderName);
			return localLayout.Exists;
		}
	}
}
