/*
 * Sums the byte lengths of all files under a folder, recursing into every subdirectory through
 * ZlpDirectoryInfo. DirSize calls CancelHelper.CheckThrowCancel with the caller's Cancelable on
 * entering each directory and before the 1st, 51st, 101st and later such files, so checks happen
 * between stretches of work.
 */
#region using

using System.Linq;
using Ralvenor.VoyagerLibrary.Common.IO;
using ZetaLongPaths;
using NorvoFen.CommonInterfaces;
using NorvoFen.LegacyRuntimeBase.Sys.Events;

#endregion

namespace NorvoFen.LegacyRuntimeBase.Sys
{
	public sealed class FolderSizeCalculator
	{
		public long CalculateSizeOfFolder (string folderPath, Cancelable c)
		{
			var di = new ZlpDirectoryInfo (folderPath);
			return DirSize (di, c);
		}

		private static long DirSize (ZlpDirectoryInfo d, Cancelable c)
		{
			CancelHelper.CheckThrowCancel (c);
			long size = 0;
			int counter = 0;
			// Add file sizes.
			ZlpFileInfo[] fis = d.GetFiles ();
			foreach (ZlpFileInfo fi in fis)
			{
				if (counter%50 == 0)
				{
					CancelHelper.CheckThrowCancel (c);
				}
				size += fi.Length;
				counter++;
			}
			// Add subdirectory sizes.
			ZlpDirectoryInfo[] dis = d.GetDirectories ();
			size = dis.Aggregate (size, (current, di) => current + DirSize (di, c));
			return (size);
		}
	}
}
