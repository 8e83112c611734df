// Missing class of this part, written from its callers; so far only the members that backup and restore call (see notes i21 for the rest).
using System;
using ZetaLongPaths;
using NorvoFen.LegacyRuntimeBase.Sys;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects.Create
{
	public class WebProjectCreationController
	{
		private readonly IRuntimeBusinessLogicHost _host;
		private readonly Action<string> _progress;

		public WebProjectCreationController(IRuntimeBusinessLogicHost host, Action<string> progress)
		{
			_host = host;
			_progress = progress;
		}

		/// <summary>
		/// A folder name made from the project's title. Unless an existing project may be
		/// overwritten, a name already taken in the projects folder gets a number, counted on from
		/// one the name ends with ("Web" → "Web2", "Web2" → "Web3").
		/// </summary>
		public string MakeValidFolderName(string name, bool allowOverrideExisting)
		{
			var folderName = ProducerStringHelper.MakeValidFolderName(name);
			if (allowOverrideExisting || !existsProject(folderName))
				return folderName;

			var hasNumber = ProducerFileHelper.DetectLastNumberInString(folderName, out var before, out var after, out var number, out var digits);
			var next = hasNumber ? number + 1 : 2;
			string result;
			do
			{
				result = hasNumber ? before + ProducerFileHelper.MakeNumLen(next, digits) + after : folderName + next;
				next++;
			}
			while (existsProject(result));
			return result;
		}

		private bool existsProject(string folderName)
		{
			return ZlpIOHelper.DirectoryExists(ZlpPathHelper.Combine(_host.ProjectsFolder.FullName, folderName));
		}
	}
}
