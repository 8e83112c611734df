/*
 * Wraps a stock image file and maps it to and from the fixed relative path prefix.
 * RelativeFilePath appends the file's bare name to the prefix, and
 * ParseFileNameFromRelativeFilePath strips the prefix again.
 */
using System.IO;

namespace NorvoFen.RuntimeBusinessLogic.Template.Layouts
{
	#region Class LayoutStockImage

	public class LayoutStockImage
	{
		#region Members

		private const string RelativeFilePrefix = "../_media/stock-images/";
		private readonly FileInfo _filePath;

		#endregion

		#region Constructor

		public LayoutStockImage(FileInfo filePath)
		{
			this._filePath = filePath;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Returns null for a null or empty path and for any path without the prefix; the prefix
		/// match ignores case, so "../_Media/Stock-Images/a.png" gives "a.png", and whatever
		/// follows the prefix is returned unchanged.
		/// </summary>
		public static string ParseFileNameFromRelativeFilePath(string relativeFilePath)
		{
			if (string.IsNullOrEmpty(relativeFilePath) ||
				!relativeFilePath.StartsWith(RelativeFilePrefix, System.StringComparison.InvariantCultureIgnoreCase))
			{
				return null;
			}

			return relativeFilePath.Substring(RelativeFilePrefix.Length);
		}

		public FileInfo FilePath
		{
			get { return _filePath; }
		}

		public string RelativeFilePath
		{
			get { return string.Format("{0}{1}", RelativeFilePrefix, FileName); }
		}

		public string FileName
		{
			// Only the name part is used, so the directories of FilePath never appear in
			// RelativeFilePath.
			get { return FilePath.Name; }
		}

		#endregion
	}

	#endregion
}
