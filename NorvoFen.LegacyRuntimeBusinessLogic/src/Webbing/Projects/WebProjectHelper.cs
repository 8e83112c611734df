// Missing class of this part, written from its callers (and the reading of 006's newer copy): tells which paths are legacy web projects.
using System.Collections.Generic;
using System.IO;
using ZetaLongPaths;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects.Settings;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.ProjectStorage;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects
{
	public sealed class WebProjectHelper
	{
		/// <summary>The name of a form article (meta info Form).</summary>
		public const string MetaInfoFormName = "Form";

		/// <summary>The article style of form articles.</summary>
		public const string MetaInfoFormArticleStyleName = "Formular";

		/// <summary>The field of the form article style that holds the form's object ID.</summary>
		public const string MetaInfoFormStyleFieldName = "Formular";

		/// <summary>The standard item template name.</summary>
		public const string MetaInfoStandardName = "Standard";

		/// <summary>
		/// A path counts as a web project if it is a settings file (.zpweb or web.producer), or a
		/// folder holding one, or holding the project database in itself or in its "web" folder
		/// (where ProjectDatabaseInformationFactory looks). Bad or too long paths give false.
		/// </summary>
		public bool IsValidWebPath(IRuntimeBusinessLogicHost host, ZlpFileOrDirectoryInfo path)
		{
			try
			{
				if (string.IsNullOrWhiteSpace(path?.FullName) || !path.Exists)
					return false;

				if (!path.IsDirectory)
				{
					var name = path.File.Name;
					return name.EndsWith(WebProjectSettingsConfigurationFile.FixConfigurationFileExtension, System.StringComparison.OrdinalIgnoreCase)
						|| string.Equals(name, WebProjectSettingsConfigurationFile.LegacyV10FixConfigurationFileName, System.StringComparison.OrdinalIgnoreCase);
				}

				var folder = path.Directory;
				if (path.Combine(WebProjectSettingsConfigurationFile.GetFixConfigurationFileName(host, folder)).File.Exists
					|| path.Combine(WebProjectSettingsConfigurationFile.GetLegacyV10FixConfigurationFileName(host, folder)).File.Exists)
					return true;

				foreach (var databaseFileName in new[] { new ProjectDatabaseInformationVistaDB(null, null, null).FixDatabaseFileName, new ProjectDatabaseInformationAccessMdb(null, null, null).FixDatabaseFileName })
				{
					if (path.Combine(databaseFileName).File.Exists || path.Combine("web\\" + databaseFileName).File.Exists)
						return true;
				}
				return false;
			}
			catch (PathTooLongException)
			{
				return false;
			}
			catch (System.ArgumentException)
			{
				return false;
			}
			catch (System.NotSupportedException)
			{
				return false;
			}
		}

		/// <summary>
		/// The project folder of a path that names the project, its settings or database file, or
		/// its "web" folder.
		/// </summary>
		public string NormalizeWebProjectPath(IRuntimeBusinessLogicHost host, ZlpFileOrDirectoryInfo path)
		{
			if (string.IsNullOrEmpty(path?.FullName))
				return string.Empty;
			var folder = path.EffectiveDirectory;
			if (string.Equals(folder.Name, "web", System.StringComparison.OrdinalIgnoreCase) && folder.Parent != null && IsValidWebPath(host, new ZlpFileOrDirectoryInfo(folder.Parent)))
				folder = folder.Parent;
			return folder.FullName;
		}

		/// <summary>
		/// The web projects at the path or in its folders down to maxDepth levels; null when there
		/// is none. A project's own subfolders are not searched.
		/// </summary>
		public ZlpFileOrDirectoryInfo[] GetOpenableWebProjectsPaths(IRuntimeBusinessLogicHost host, ZlpFileOrDirectoryInfo path, int maxDepth = 2)
		{
			var result = new List<ZlpFileOrDirectoryInfo>();
			collect(host, path, result, 0, maxDepth);
			return result.Count > 0 ? result.ToArray() : null;
		}

		private void collect(IRuntimeBusinessLogicHost host, ZlpFileOrDirectoryInfo path, List<ZlpFileOrDirectoryInfo> result, int depth, int maxDepth)
		{
			if (!path.Directory.Exists)
				return;
			if (IsValidWebPath(host, path))
			{
				result.Add(path);
				return;
			}
			if (depth > maxDepth)
				return;
			foreach (var folder in path.Directory.GetDirectories())
				collect(host, new ZlpFileOrDirectoryInfo(folder), result, depth + 1, maxDepth);
		}
	}
}
