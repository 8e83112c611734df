/*
 * Lists the XML content files in the host's global branches folder, wraps each in a ContentFile
 * and sorts them ascending by ContentFile's own comparison; a missing folder gives an empty
 * collection.
 */
using System;
using ZetaLongPaths;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.ContentImportExport
{
	public class ContentController
	{
		private readonly IRuntimeBusinessLogicHost _host;

		public ContentController(IRuntimeBusinessLogicHost host)
		{
			_host = host;
		}

		public ContentFileCollection GetAllContentFiles()
		{
			var branchesFolder = _host.FolderStorageManager.GlobalBranchesFolder;
			var result = new ContentFileCollection();

			if (branchesFolder.Exists)
			{
				foreach (var zfi in branchesFolder.GetFiles("*.xml"))
				{
					result.Add(new ContentFile(zfi.FullName));
				}
			}

			// sort ascending
			result.Sort((x, y) => x.CompareTo(y));

			return result;
		}
	}
}
