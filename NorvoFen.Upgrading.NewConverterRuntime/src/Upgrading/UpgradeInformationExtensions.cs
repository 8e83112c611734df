/*
 * Decides whether an upgrade needs a backup. ForceStartBackup always wins, and
 * NoMoveBeforeAndAfterConverting otherwise skips it. Otherwise a backup is needed only when the
 * current and destination folders are the same or both are unset.
 */
using System.IO;
using ZetaShortPaths;

namespace NorvoFen.Upgrading.NewConverterRuntime.Upgrading
{
	public static class UpgradeInformationExtensions
	{
		public static bool MustCreateBackup(this UpgradeInformation info)
		{
            if (info.ForceStartBackup)
            {
                return true;
            }
            if (info.NoMoveBeforeAndAfterConverting)
            {
                return false;
            }

			// If exactly one of the two paths is empty, the folders differ, so no backup is made.
			if (string.IsNullOrEmpty(info.DestinationProjectBaseFolderPath) ||
				string.IsNullOrEmpty(info.CurrentProjectBaseFolderPath))
			{
				return string.IsNullOrEmpty(info.DestinationProjectBaseFolderPath) &&
					string.IsNullOrEmpty(info.CurrentProjectBaseFolderPath);
			}

			return
                new DirectoryInfo(info.DestinationProjectBaseFolderPath ?? string.Empty)
				.EqualsNoCase(new DirectoryInfo(info.CurrentProjectBaseFolderPath ?? string.Empty));
		}
	}
}
