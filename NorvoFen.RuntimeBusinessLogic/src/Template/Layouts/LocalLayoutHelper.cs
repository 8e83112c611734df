using System;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Template.Layouts
{
	/// <summary>
	/// Helper class to determine if a <see cref="Layout"/> is a local layout.
	/// </summary>
	/// <remarks>
	/// <para>
	/// The standard solution is that the <see cref="Layout"/> is physically inside the web project directory tree.
	/// </para>
	/// </remarks>
	public static class LocalLayoutHelper
	{
		/// <summary>
		/// Determines the layout is a local layout.
		/// </summary>
		public static bool IsLocalLayout(WebProject webProject, string layoutBaseFolderPath)
		{
			if ((webProject == null) || (string.IsNullOrEmpty(layoutBaseFolderPath)))
			{
				return false;
			}

			// Trailing separators are trimmed so a root given as "C:\\Site\\" still matches a
			// layout at "C:\\Site\\Layouts\\X".
			string projectRootPath = webProject.SettingsGeneral.TryGetProjectRoot().FullName.TrimEnd('\\', '/');

			// The match is a plain case-insensitive prefix test, so a layout at "C:\\Site2\\X"
			// also counts as local to "C:\\Site".
			return (layoutBaseFolderPath.StartsWith(projectRootPath, StringComparison.InvariantCultureIgnoreCase));
		}

		/// <summary>
		/// Determines the layout is a local layout.
		/// </summary>
		public static bool IsLocalLayout(WebProject webProject, Layout layout)
		{
			if ((webProject == null) || (layout == null))
			{
				return false;
			}

			string projectRootPath = webProject.SettingsGeneral.TryGetProjectRoot().FullName.TrimEnd('\\', '/');

			return layout.BaseFolderPath.FullName.StartsWith(projectRootPath, StringComparison.InvariantCultureIgnoreCase);
		}

		/// <summary>
		/// Determines the layout of a web project is a local layout.
		/// </summary>
		public static bool IsLocalLayout(WebProject webProject)
		{
			// Returns false unless a layout is defined and exists for the project.
			if ((webProject != null) && (webProject.SettingsLayout.IsLayoutDefined) && (webProject.SettingsLayout.ExistsLayout))
			{
				string projectRootPath = webProject.SettingsGeneral.TryGetProjectRoot().FullName.TrimEnd('\\', '/');

				return webProject.SettingsLayout.LayoutFolderPath.StartsWith(projectRootPath, StringComparison.InvariantCultureIgnoreCase);
			}

			return false;
		}
	}
}
