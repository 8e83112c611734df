/*
 * Describes one layout stock file on disk and converts between it and a relative path under the
 * fixed "../_media/stock-files/" prefix. Size and change date fall back to 0 and DateTime.MinValue
 * when the file does not exist.
 */
using System.IO;
using Ralvenor.EnterpriseLibrary.Tools;

namespace NorvoFen.RuntimeBusinessLogic.Template.Layouts
{
	public class LayoutStockFile
	{
		private const string RelativeFilePrefix = "../_media/stock-files/";
		private readonly FileInfo _filePath;
		/// <summary>
		/// -1 means the size has not been read yet. The first read is kept for the object's
		/// lifetime, including a 0 stored for a missing file.
		/// </summary>
		private int _fileSize = -1;

		public LayoutStockFile(FileInfo filePath)
		{
			_filePath = filePath;
		}

		public static string ParseFileNameFromRelativeFilePath(string relativeFilePath)
		{
			// Returns null for null, empty, or unprefixed input; the prefix match ignores case.
			// For example, "../_MEDIA/stock-files/a.png" yields "a.png", and anything after the
			// prefix is returned unchanged.
			if (string.IsNullOrEmpty(relativeFilePath) || !relativeFilePath.StartsWith(RelativeFilePrefix, System.StringComparison.InvariantCultureIgnoreCase))
			{
				return null;
			}
			return relativeFilePath.Substring(RelativeFilePrefix.Length);
		}

		public FileInfo FilePath
		{
			get
			{
				return _filePath;
			}
		}

		public string RelativeFilePath
		{
			get
			{
				// This is the inverse of ParseFileNameFromRelativeFilePath for a plain file name.
				return string.Format("{0}{1}", RelativeFilePrefix, FileName);
			}
		}

		public string FileName
		{
			get
			{
				return FilePath.Name;
			}
		}

		public int FileSize
		{
			get
			{
				if (_fileSize == -1)
				{
					FileInfo f = FilePath;
					if (f != null && f.Exists)
					{
						_fileSize = (int)(f.Length);
					}
					else
					{
						_fileSize = 0;
					}
				}
				return _fileSize;
			}
		}

		public System.DateTime FileChangeDate
		{
			get
			{
				FileInfo f = FilePath;
				if (f != null && f.Exists)
				{
					return f.LastWriteTime;
				}
				return System.DateTime.MinValue;
			}
		}

		public string PrintableFileSize
		{
			get
			{
				// A missing file gives empty text rather than the formatted 0 that FileSize would
				// report.
				if (FilePath != null && FilePath.Exists)
				{
					return StringHelper.FormatFileSize(FileSize);
				}
				return string.Empty;
			}
		}
	}
}
