/*
 * Decides whether the desktop edition's folder storage must run its first-start operations: always
 * on the first start of a new version, and otherwise only when the installation root looks
 * incomplete, judged by how many of three expected subfolders exist.
 */
using System.IO;
using Microsoft.Win32;
using Ralvenor.EnterpriseLibrary.Common.IO;
using NorvoFen.RuntimeBase.Code.Sys;
using NorvoFen.RuntimeBusinessLogic.Code.AppDeployment.Transport;

namespace NorvoFen.RuntimeBusinessLogic.Code.FolderStorages
{
	internal sealed class DesktopVersionFolderStorageImplementation : FolderStorageImplementationBase
	{
		public DesktopVersionFolderStorageImplementation(FolderStorageManager owner)
			: base(owner)
		{

		}

		protected override string ApplicationTitle
		{
			get
			{
				return "NorvoFen Desktop 9";
			}
		}

		public override bool PerformFirstStartOperations
		{
			get
			{
				if (Owner.Host.IsFirstStartAtNewVersion)
				{
					return true;
				}

				// These checks count the directories with
				// these names.
				DirectoryInfo colorSchemesFolder = new DirectoryInfo(PathHelper.Combine(RootInstallationFolder.FullName, "ColorSchemes"));
				DirectoryInfo stationaryFolder = new DirectoryInfo(PathHelper.Combine(RootInstallationFolder.FullName, "Stationary"));
				DirectoryInfo layoutsFolder = new DirectoryInfo(PathHelper.Combine(RootInstallationFolder.FullName, "Layouts"));
				int number = 0;
				number += colorSchemesFolder.Exists ? 1 : 0;
				number += stationaryFolder.Exists ? 1 : 0;
				number += layoutsFolder.Exists ? 1 : 0;
				// Two of the three folders are enough to count as installed: ColorSchemes and
				// Layouts present with Stationary missing gives 2 and skips first-start work,
				// while only one present gives 1 and triggers it.
				if (number >= 2)
				{
					return false;
				}
				return true;
			}
		}
	}
}
