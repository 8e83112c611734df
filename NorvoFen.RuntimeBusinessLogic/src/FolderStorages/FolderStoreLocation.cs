/*
 * Describes one candidate folder for the priority selection in DecideFolder, with fallback and
 * check-empty flags. One constructor resolves the path from a named setting, expanding
 * placeholders through the environment and making it absolute. The other takes a ready
 * DirectoryInfo.
 */
using System;
using System.Configuration;
using System.IO;
using Ralvenor.VoyagerLibrary.Tools.Storage;

namespace NorvoFen.RuntimeBusinessLogic.FolderStorages
{
	internal sealed class FolderStoreLocation
	{
		public bool IsFallBack { get; }
		public DirectoryInfo FolderPath { get; }
		public bool CheckEmpty { get; }

		public FolderStoreLocation(bool isFallBack, IFolderStorageEnvironment environment, string appSettings, bool checkEmpty = false)
		{
			if (string.IsNullOrEmpty(appSettings))
			{
				throw new ArgumentNullException(nameof(appSettings));
			}

			IsFallBack = isFallBack;
			CheckEmpty = checkEmpty;

			// FolderPath is still null here, so the branch depends only on the storage kind:
			// unless it is registry-pair storage, the path comes from persisted values and
			// App.config is not read.
			if (FolderPath == null && !(PersistanceHelper.Storage is PersistentRegistryPairStorage))
			{
				if (PersistanceHelper.RestoreValue(appSettings) is string path)
				{
					if (!string.IsNullOrEmpty(path))
					{
						string full = environment.ExpandCommonUrlParameters(path);
						FolderPath = new DirectoryInfo(Path.GetFullPath(full??string.Empty));
					}
				}
				return;
			}

			if (FolderPath == null)
			{
				// For registry-pair storage the value is read from the appSettings section
				// instead; a missing or empty result leaves FolderPath null.
				string confs = ConfigurationManager.AppSettings[appSettings];
				string path = environment.ExpandCommonUrlParameters(confs);

				if (!string.IsNullOrEmpty(path))
				{
					FolderPath = new DirectoryInfo(Path.GetFullPath(path));
				}
			}
		}

		public FolderStoreLocation(
			bool isFallBack,
			IFolderStorageEnvironment environment,
			DirectoryInfo folderPath,
			bool checkEmpty = false)
		{
			IsFallBack = isFallBack;
			FolderPath = folderPath;
			CheckEmpty = checkEmpty;
		}
	}
}
