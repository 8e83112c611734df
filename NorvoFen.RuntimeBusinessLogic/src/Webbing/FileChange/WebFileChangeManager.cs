/*
 * Keeps a record of when files were last seen, in the FileChange table, so that unchanged files
 * can be detected. Rows are keyed by the file's lowercased path relative to the project's base
 * folder and, in the private overloads, also by a Unique value. HasFileChanged compares the stored
 * date with the file's current last write time. MarkFileAsChanged records that time, and
 * CleanupOldEntries removes rows older than a year.
 */
using System;
using System.Data;
using System.IO;

using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Base;
using Ralvenor.VoyagerLibrary.Data.Caching;
using Ralvenor.VoyagerLibrary.Data.Common;

using ZetaLongPaths;
using NorvoFen.RuntimeBusinessLogic.Gui;
using NorvoFen.RuntimeBusinessLogic.Properties;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;


namespace NorvoFen.RuntimeBusinessLogic.Webbing.FileChange
{
	public class WebFileChangeManager : WebManagerBase
	{
		public WebFileChangeManager(WebProject webProject)
			: base(webProject)
		{
		}

		public bool HasFileChanged(ZlpFileInfo filePath)
		{
			return HasFileChanged(filePath, null);
		}

		private bool HasFileChanged(ZlpFileInfo filePath, string unique)
		{
			// For an empty project every file counts as unchanged.
			if (WebProject.IsEmpty)
			{
				return false;
			}
			
			DataRow row;
			// With no unique value the query matches on path alone.
			if (String.IsNullOrEmpty(unique))
			{
				row = WebProject.DataQuerier.ExecuteRow(@"SELECT [FileDate]
						FROM [FileChange] 
						WHERE [FilePath]=@FilePath",
														WebProject.DataQuerier.CreateParameterCollection(WebProject.DataQuerier.CreateParameter("@FilePath", makePathRelativeToWeb(new ZlpFileOrDirectoryInfo(filePath)).FullName)),
														new DataCacheInformation("FileChange"));
			}
			else
			{
				row = WebProject.DataQuerier.ExecuteRow(@"SELECT [FileDate]
						FROM [FileChange] 
						WHERE [FilePath]=@FilePath AND [Unique]=@Unique",
														WebProject.DataQuerier.CreateParameterCollection(WebProject.DataQuerier.CreateParameter("@FilePath", makePathRelativeToWeb(new ZlpFileOrDirectoryInfo(filePath)).FullName),
																						   WebProject.DataQuerier.CreateParameter("@Unique", unique)),
														new DataCacheInformation("FileChange"));
			}
			if (row == null)
			{
				// A file with no record counts as changed.
				return true;
			}
			// If the write time cannot be read, a warning is logged and MinValue is compared
			// instead.
			DateTime fileDate = DateTime.MinValue;
			try
			{
				fileDate = filePath.LastWriteTime;
			}
			catch (IOException ex)
			{
				if (GuiAbstractor.Current.LogTarget != null)
				{
					string msg = String.Format(Resources.Str_WebFileChangeManager_StatusOfTheFileCannotBeRetrieved, filePath,
											   ex.Message);
					GuiAbstractor.Current.LogTarget.LogWarning(msg);
				}
			}
			// Example: stored 12:00:00 and file 12:00:04 differ by 4 seconds, within the 5-second
			// tolerance, so the file counts as unchanged; 12:00:06 counts as changed.
			if (equalsDelta(DBHelper.ReadFieldDateTime(row["FileDate"]), fileDate, 5))
			{
				return false;
			}
			return true;
		}

		public void MarkFileAsChanged(ZlpFileInfo filePath)
		{
			MarkFileAsChanged(filePath, null);
		}

		private void MarkFileAsChanged(ZlpFileInfo filePath, String unique)
		{
			// Files that do not exist are not recorded.
			if (filePath.Exists)
			{
				DateTime fileDate = DateTime.MinValue;
				try
				{
					fileDate = filePath.LastWriteTime;
				}
				catch (IOException ex)
				{
					if (GuiAbstractor.Current.LogTarget != null)
					{
						String msg = String.Format(Resources.Str_WebFileChangeManager_StatusOfTheFileCannotBeRetrieved, filePath,
												   ex.Message);
						GuiAbstractor.Current.LogTarget.LogWarning(msg);
					}
				}
				using (IAdoNetUpdater updater = WebProject.DataQuerier.CreateUpdater())
				{
					if (String.IsNullOrEmpty(unique))
					{
						updater.Open(new DataCacheInformation("FileChange"), String.Format(
						  @"SELECT *
								FROM [FileChange] 
								WHERE [FilePath]='{0}'", DBHelper.EscapeSql(makePathRelativeToWeb(new ZlpFileOrDirectoryInfo(filePath)).FullName)));
					}
					else
					{
						updater.Open(new DataCacheInformation("FileChange"), String.Format(
						  @"SELECT *
								FROM [FileChange] 
								WHERE [FilePath]='{0}' AND [Unique]='{1}'", DBHelper.EscapeSql(makePathRelativeToWeb(new ZlpFileOrDirectoryInfo(filePath)).FullName), DBHelper.EscapeSql(unique)));
					}
					// Reuses the matching row if there is one and adds a new one otherwise, so
					// repeated marks update a single record.
					DataRow row = updater.CheckGetOrAddNewRow();

					row["FilePath"] = DBHelper.WriteField(makePathRelativeToWeb(new ZlpFileOrDirectoryInfo(filePath)).FullName);
					row["Unique"] = DBHelper.WriteField(unique);
					// Refreshed on every mark, so CleanupOldEntries measures age from the most
					// recent mark.
					row["RecordCreateDate"] = DBHelper.WriteField(DateTime.Now);
					row["FileDate"] = DBHelper.WriteField(fileDate);
					updater.Update(IdentityControl.GetIdentity);
				}
			}
		}

		public void CleanupOldEntries()
		{
			DateTime monthLess;
			DateTime now = DateTime.Now;
			// The cutoff is midnight of the same calendar date one year back.
			monthLess = now.AddYears(-1).Date;
			WebProject.DataQuerier.ExecuteNonQuery(@"DELETE FROM [FileChange] 
				WHERE [RecordCreateDate]<@D",
			 WebProject.DataQuerier.CreateParameterCollection(WebProject.DataQuerier.CreateParameter("@D", monthLess)),
				new DataCacheInformation("FileChange"));
		}


		private ZlpFileOrDirectoryInfo makePathRelativeToWeb(ZlpFileOrDirectoryInfo path)
		{
			// Lowercasing makes lookups ignore letter case in paths.
			return new ZlpFileOrDirectoryInfo(ZlpPathHelper.GetRelativePath(path.FullName, WebProject.SettingsGeneral.BaseFolder.FullName).ToLowerInvariant());
		}

		private static bool equalsDelta(DateTime d1, DateTime d2, Int32 deltaSeconds)
		{
			// Absolute difference, so the order of arguments does not matter; the bound is
			// inclusive.
			TimeSpan dd1 = (d1 > d2) ? d1 - d2 : d2 - d1;
			return dd1.TotalSeconds <= deltaSeconds;
		}
	}
}
