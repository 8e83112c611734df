/*
 * Picks one folder or file from candidate locations given in priority order. Each candidate is
 * tried in turn and the first that exists is taken, but folders marked CheckEmpty must also have
 * content. If none qualifies, the first fallback-marked location wins, otherwise the last entry.
 */
using System.IO;
using System.Linq;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.FolderStorages
{
	internal static class FolderStoreImplementationExtensions
	{
		public static DirectoryInfo DecideFolder(this FolderStoreLocation[] orderedLocations)
		{
			if (orderedLocations == null || orderedLocations.Length <= 0)
			{
				return null;
			}

			// A single candidate is returned as is, without checking that it exists.
			if (orderedLocations.Length == 1)
			{
				return orderedLocations[0]?.FolderPath;
			}

			foreach (FolderStoreLocation location in orderedLocations)
			{
				DirectoryInfo folder = location?.FolderPath;

				if (folder != null && folder.FullName != null && folder.Exists)
				{
					// Existing but empty CheckEmpty folders are skipped; for [A empty with
					// CheckEmpty, B existing] the result is B.
					if (location.CheckEmpty)
					{
						if (!location.FolderPath.IsEmpty())
						{
							return location.FolderPath;
						}
					}
					else
					{
						return location.FolderPath;
					}
				}
			}

			FolderStoreLocation fallback = orderedLocations.FirstOrDefault(o => o != null && o.IsFallBack);

			if (fallback != null)
			{
				return fallback.FolderPath;
			}

			// With no fallback the last entry is used even if it is missing; a null last entry
			// gives null.
			return orderedLocations[orderedLocations.Length - 1]?.FolderPath;
		}

		public static FileInfo DecideFile(this FileStoreLocation[] orderedLocations)
		{
			if (orderedLocations == null || orderedLocations.Length <= 0)
			{
				return null;
			}

			if (orderedLocations.Length == 1)
			{
				return orderedLocations[0]?.FilePath;
			}

			foreach (FileStoreLocation location in orderedLocations)
			{
				FileInfo file = location?.FilePath;

				if (file != null && file.FullName != null && file.Exists)
				{
					return location.FilePath;
				}
			}

			FileStoreLocation fallback = orderedLocations.FirstOrDefault(o => o != null && o.IsFallBack);

			if (fallback != null)
			{
				return fallback.FilePath;
			}

			return orderedLocations[orderedLocations.Length - 1]?.FilePath;
		}
	}
}
