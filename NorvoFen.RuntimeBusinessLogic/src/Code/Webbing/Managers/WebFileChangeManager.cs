/*
 * Keeps a record of file timestamps in the FileChange table. Each entry is keyed by the file path
 * relative to the project's base folder, lowercased, plus an optional unique value.
 * MarkFileAsChanged saves the file's current last-write time, and HasFileChanged reports true when
 * no row exists or the saved time differs from the file's time by more than five seconds. The
 * delete methods remove rows so that later checks report a change again. CleanupOldEntries drops
 * rows created more than 365 days ago.
 */
using System;

using Zeta.EnterpriseLibrary.Data.Base;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects;
using System.IO;
using System.Data;
using Zeta.EnterpriseLibrary.Data;
using Zeta.EnterpriseLibrary.Common.IO;
using Zeta.EnterpriseLibrary.Data.Caching;
using Zeta.EnterpriseLibrary.Common;
using Zeta.EnterpriseLibrary.Data.Common;
using NorvoFen.RuntimeBusinessLogic.Code.Gui;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.Managers
{
	public class WebFileChangeManager : WebManagerBase
	{
		public WebFileChangeManager(WebProject webProject)
			: base(webProject)
		{
		}

		public bool HasFileChanged(FileInfo filePath)
		{
			return HasFileChanged(filePath, null);
		}

		public bool HasFileChanged(FileInfo filePath, string unique)
		{
			// With empty project settings there is no base folder to make paths relative to, so
			// every file counts as unchanged.
			if (this.WebProject.Settings.IsEmpty)
				return false;

			DataRow dataRow;
			// A null or empty unique filters by path only, so a row stored with any unique value
			// can match.
			if (string.IsNullOrEmpty(unique))
			{
				dataRow = this.WebProject.DataQuerier.ExecuteRow("SELECT [FileDate]\r\n" +
						 "\t\t\t\t\t\tFROM [FileChange] \r\n" +
						 "\t\t\t\t\t\tWHERE [FilePath]=@FilePath", this.WebProject.DataQuerier.CreateParameterCollection
						(
							 this.WebProject.DataQuerier.CreateParameter("@FilePath", this.MakePathRelativeToWeb(new FileOrDirectoryInfo(filePath)).FullName)
						 ), new DataCacheInformation(new string[] {
							  "FileChange"}));
			}
			else
			{
				dataRow = this.WebProject.DataQuerier.ExecuteRow("SELECT [FileDate]\r\n" +
						 "\t\t\t\t\t\tFROM [FileChange] \r\n" +
						 "\t\t\t\t\t\tWHERE [FilePath]=@FilePath AND [Unique]=@Unique", this.WebProject.DataQuerier.CreateParameterCollection
						(
							 this.WebProject.DataQuerier.CreateParameter("@FilePath", this.MakePathRelativeToWeb(new FileOrDirectoryInfo(filePath)).FullName),
							 this.WebProject.DataQuerier.CreateParameter("@Unique", unique)
						 ), new DataCacheInformation(new string[] {
							  "FileChange"}));
			}

			if (dataRow == null)
			{
				// A file that was never recorded counts as changed.
				return true;
			}

			DateTime lastWriteTime = DateTime.MinValue;
			try
			{
				// If reading the time fails, a warning is logged and DateTime.MinValue is compared
				// instead.
				lastWriteTime = filePath.LastWriteTime;
			}
			catch (IOException ex)
			{
				if (GuiAbstractor.Current.LogTarget != null)
				{
					string msg = String.Format(NorvoFen.RuntimeBusinessLogic.Properties.Resources.Str_WebFileChangeManager_StatusOfTheFileCannotBeRetrieved, filePath, ex.Message);
					GuiAbstractor.Current.LogTarget.LogWarning(msg);
				}
			}

			// This is a five-second tolerance. For example, a stored 10:00:00 against a file time
			// of 10:00:04 differs by 4s ≤ 5, so the file is unchanged; 10:00:06 would count as
			// changed.
			if (EqualsDelta(DBHelper.ReadFieldDateTime(dataRow["FileDate"]), lastWriteTime, 5))
			{
				return false;
			}
			else
			{
				return true;
			}
		}

		public void MarkFileAsChanged(FileInfo filePath)
		{
			MarkFileAsChanged(filePath, null);
		}

		public void MarkFileAsChanged(FileInfo filePath, string unique)
		{
			// Nothing is recorded for a missing file.
			if (filePath.Exists)
			{
				DateTime lastWriteTime = DateTime.MinValue;
				try
				{
					lastWriteTime = filePath.LastWriteTime;
				}
				catch (IOException ex)
				{
					if (GuiAbstractor.Current.LogTarget != null)
					{
						string msg = String.Format(NorvoFen.RuntimeBusinessLogic.Properties.Resources.Str_WebFileChangeManager_StatusOfTheFileCannotBeRetrieved, filePath, ex.Message);
						GuiAbstractor.Current.LogTarget.LogWarning(msg);
					}
				}

				using (IAdoNetUpdater htmlEncryptionTable = WebProject.DataQuerier.CreateUpdater())
				{
					if (string.IsNullOrEmpty(unique))
					{
						// This query is built with string.Format, so each literal goes through
						// EscapeSqlLiteral.
						htmlEncryptionTable.Open(new DataCacheInformation(new string[] {
							  "FileChange"}), string.Format("SELECT *\r\n" +
						 "\t\t\t\t\t\t\t\tFROM [FileChange] \r\n" +
						 "\t\t\t\t\t\t\t\tWHERE [FilePath]='{0}'", EscapeSqlLiteral(this.MakePathRelativeToWeb(new FileOrDirectoryInfo(filePath)).FullName)));
					}
					else
					{
						htmlEncryptionTable.Open(new DataCacheInformation(new string[] {
							  "FileChange"}), string.Format("SELECT *\r\n" +
						 "\t\t\t\t\t\t\t\tFROM [FileChange] \r\n" +
						 "\t\t\t\t\t\t\t\tWHERE [FilePath]='{0}' AND [Unique]='{1}'", EscapeSqlLiteral(this.MakePathRelativeToWeb(new FileOrDirectoryInfo(filePath)).FullName), EscapeSqlLiteral(unique)));
					}

					// Every column is written, so the row afterwards holds the current path,
					// unique value, creation time and file date.
					DataRow row = htmlEncryptionTable.CheckGetOrAddNewRow();
					row["FilePath"] = this.MakePathRelativeToWeb(new FileOrDirectoryInfo(filePath)).FullName.WriteField();
					row["Unique"] = unique.WriteField();
					row["RecordCreateDate"] = DateTime.Now.WriteField();
					row["FileDate"] = lastWriteTime.WriteField();
					htmlEncryptionTable.Update(IdentityControl.Adapt);
				}
			}
		}

		/// <summary>
		/// After this, HasFileChanged returns true for every file until it is marked again.
		/// </summary>
		public void MarkAllFilesAsChanged()
		{
			this.WebProject.DataQuerier.ExecuteNonQuery("DELETE FROM [FileChange]", this.WebProject.DataQuerier.CreateParameterCollection(), new DataCacheInformation(new string[] {
								  "FileChange"}));
		}

		/// <summary>
		/// Only rows with this exact unique value are removed.
		/// </summary>
		public void MarkAllFilesAsChanged(string unique)
		{
			this.WebProject.DataQuerier.ExecuteNonQuery("DELETE FROM [FileChange] \r\n" +
				"\t\t\t\tWHERE [Unique]=@Unique", this.WebProject.DataQuerier.CreateParameterCollection
				(
					this.WebProject.DataQuerier.CreateParameter("@Unique", unique)
				), new DataCacheInformation(new string[] {
								  "FileChange"}));

		}

		public void CleanupOldEntries()
		{
			DateTime oldest = DateTime.Now;
			// The cutoff is 365 days before now, formatted through FormatDateOnly.
			oldest -= new TimeSpan(365, 0, 0, 0);

			this.WebProject.DataQuerier.ExecuteNonQuery(string.Format("DELETE FROM [FileChange] \r\n" +
				"\t\t\t\tWHERE [RecordCreateDate]<{0}", WebProject.DataQuerier.FormatDateOnly(oldest)), new DataCacheInformation(new string[] {
								  "FileChange"}));
		}

		private FileOrDirectoryInfo MakePathRelativeToWeb(FileOrDirectoryInfo path)
		{
			// The path is lowercased, so lookups and writes use the same key whatever the casing
			// of the input path.
			return new FileOrDirectoryInfo((PathHelper.GetRelativePath(path.FullName, this.WebProject.Settings.BaseFolder.FullName)).ToLowerInvariant());
		}

		private static string EscapeSqlLiteral(string value)
		{
			// This doubles single quotes, so a'b becomes a''b; null passes through.
			return value == null ? null : value.Replace("'", "''");
		}

		private static bool EqualsDelta(DateTime d1, DateTime d2, int deltaSeconds)
		{
			// The difference is taken as an absolute value, so the argument order does not matter.
			TimeSpan delta = d1 > d2 ? d1 - d2 : d2 - d1;
			if (delta.TotalSeconds <= deltaSeconds)
				return true;
			return false;
		}
	}
}
