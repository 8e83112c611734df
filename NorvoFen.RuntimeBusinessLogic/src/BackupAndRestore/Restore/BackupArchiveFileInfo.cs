/*
 * Wraps a backup archive's FileInfo to supply display values: a name taken from the zip file name,
 * plus the size and last-write time. Size and time fall back to 0 and DateTime.MinValue when they
 * cannot be read, and their printable forms come out empty in those cases.
 */
using System;
using System.IO;
using NorvoFen.RuntimeBusinessLogic.BackupAndRestore.Backup;
using NorvoFen.RuntimeBase.Sys;
using ZetaShortPaths;
using Ralvenor.VoyagerLibrary.Tools.Text;


namespace NorvoFen.RuntimeBusinessLogic.BackupAndRestore.Restore
	{
	public sealed class BackupArchiveFileInfo
		{
		readonly FileInfo _file;

		public BackupArchiveFileInfo(FileInfo file)
			{
			_file = file;
			}

		public FileInfo File => _file;

		public bool Exists => _file.SafeExists();

		public string Name => ProjectBackupController.ExtractWebProjectNameFromZipFileName(_file.Name, true);

		public long FileSize
			{
			get
				{
				try
					{
					// FileInfo.Length throws when the file is missing or unreadable, and the catch
					// turns any such failure into 0.
					return _file.Length;
					}
				catch
					{
					return 0L;
					}
				}
			}

		public DateTime FileChangeDate
			{
			get
				{
				try
					{
					return _file.LastWriteTime;
					}
				catch
					{
					// DateTime.MinValue serves as the "unknown" marker that
					// FormattedFileChangeDate checks for.
					return DateTime.MinValue;
					}
				}
			}

		public string PrintableFileSize
			{
			get
				{
				// A missing file gives an empty string rather than a formatted "0" size.
				if (!Exists)
					{
					return string.Empty;
					}

				return StringHelper.FormatFileSize(FileSize);
				}
			}

		public string FormattedFileChangeDate
			{
			get
				{
				DateTime changeDate = FileChangeDate;
				// A read failure yields MinValue, which prints as empty instead of a relative age.
				return changeDate <= DateTime.MinValue ? string.Empty : FormattingHelperGerman.FormatAgo(changeDate, true);
				}
			}
		}
	}
