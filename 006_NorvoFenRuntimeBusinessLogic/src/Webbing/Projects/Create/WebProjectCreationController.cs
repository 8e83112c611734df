using NorvoFen.RuntimeBase.Files;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.FolderStorages;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Create
{
	/// <summary>
	/// Creates web projects. (Only the folder naming is written so far; the backup and the server
	/// backend's download call it.)
	/// </summary>
	public sealed partial class WebProjectCreationController
	{
		/// <summary>
		/// A folder name made from a project's title. A name already taken in the projects folder
		/// gets a number, counted on from the one the name ends with ("Web" → "Web2", "Web2" → "Web3").
		/// </summary>
		public static string MakeValidFolderName(IGlobalFolderEnvironment globalFolderEnvironment, string name)
		{
			var folderName = ProducerStringHelper.MakeValidFolderName(name);
			var projectsFolder = globalFolderEnvironment?.FolderStorageManager?.ProjectsFolder;
			if (projectsFolder == null || !projectsFolder.CombineDirectory(folderName).Exists)
			{
				return folderName;
			}

			var hasNumber = ProducerFileHelper.DetectLastNumberInString(folderName, out var before, out var after, out var number, out var digits);
			var next = hasNumber ? number + 1 : 2;
			string result;
			do
			{
				result = hasNumber ? before + ProducerFileHelper.MakeNumLen(next, digits) + after : folderName + next;
				next++;
			}
			while (projectsFolder.CombineDirectory(result).Exists);

			return result;
		}
	}
}
