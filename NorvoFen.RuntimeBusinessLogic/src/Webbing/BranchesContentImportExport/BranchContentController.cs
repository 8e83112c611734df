/*
 * Lists the branch content files in the global branches folder. Each .xml file there is wrapped in
 * a BranchContentFile, whose constructor reads its name, description and image from the file. The
 * list is then sorted by name and returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ralvenor.VoyagerLibrary.Common.IO;
using ZetaLongPaths;
using NorvoFen.RuntimeBase.Files;
using NorvoFen.RuntimeBase.Images;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Exporting;
using NorvoFen.RuntimeBusinessLogic.FolderStorages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Branches;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport
{
	public class BranchContentController
	{
		private readonly IGlobalFolderEnvironment _globalFolderEnvironment;

		public BranchContentController( IGlobalFolderEnvironment globalFolderEnvironment )
		{
			this._globalFolderEnvironment = globalFolderEnvironment;
		}

		public List<BranchContentFile> GetAllContentFiles()
		{
			var folder = this._globalFolderEnvironment.FolderStorageManager.GlobalBranchesFolder;
			var files = new List<BranchContentFile>();

			// A missing folder is not an error; the method then returns an empty list.
			if ( folder.Exists )
			{
				files.AddRange(
					folder
					.GetFiles( "*.xml" ).Select(
						file =>
						new BranchContentFile(
							file.FullName
							)
						)
					);
			}

			// Uses BranchContentFile.CompareTo, an ordinal comparison of Name, so "Zeta" sorts
			// before "alpha" because 'Z' (90) is below 'a' (97).
			files.Sort(
				( x, y ) =>
				x.CompareTo( y )
				);

			return files;
		}
	}
}
