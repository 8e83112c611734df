/*
 * Collects the branch content files in the global branches folder: every .xml file directly inside
 * it, plus every subfolder that holds a branch.xml, each wrapped as a BranchContentFile. The list
 * is sorted with BranchContentFile.CompareTo. A missing folder gives an empty list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorvoFen.RuntimeBusinessLogic.FolderStorages;
using ZetaLongPaths;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.Branches
{
	public class BranchContentController
	{
		#region Member variables

		private readonly IGlobalFolderEnvironment _globalFolderEnvironment;

		#endregion

		#region Constructors

		public BranchContentController(IGlobalFolderEnvironment globalFolderEnvironment)
		{
			this._globalFolderEnvironment = globalFolderEnvironment;
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Files come first, then folders, before sorting merges them.
		/// </summary>
		public List<BranchContentFile> GetAllContentFiles()
		{
			var globalBranchesFolder = _globalFolderEnvironment.FolderStorageManager.GlobalBranchesFolder;
			var result = new List<BranchContentFile>();

			if (globalBranchesFolder.Exists)
			{
				// ReSharper disable RedundantNameQualifier

				// all ***.xml files
				result.AddRange(globalBranchesFolder.GetFiles("*.xml").Select(file => new BranchContentFile(new ZlpFileOrDirectoryInfo(file))));

				// all ***/branch.xml
				result.AddRange(globalBranchesFolder.GetDirectories().Where(d => d.CombineFile("branch.xml").Exists).Select(file => new BranchContentFile(new ZlpFileOrDirectoryInfo(file))));

				// ReSharper restore RedundantNameQualifier
			}

			// Ordering is defined only by BranchContentFile.CompareTo.
			result.Sort((x, y) => x.CompareTo(y));

			return result;
		}

		#endregion
	}
}
