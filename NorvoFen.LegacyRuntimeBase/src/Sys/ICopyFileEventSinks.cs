using ZetaLongPaths;

namespace NorvoFen.LegacyRuntimeBase.Sys
{
	/// <summary>
	/// Defines behaviour of an file copy operation event sink.
	/// </summary>
	public interface ICopyFileEventsSink
	{
		/// <summary>
		/// Gets called on process.
		/// </summary>
		/// <param name="sourcePath">The source path of the file copied.</param>
		/// <param name="totalBytes">The total bytes processed.</param>
		void OnProgress(string sourcePath, int totalBytes);
	}

	/// <summary>
	///	Defines a more extended event sink that reports
	///	folder / file copy progress.
	/// </summary>
	public interface ICopyFileEventsSink2 : ICopyFileEventsSink
	{
		/// <summary>
		///	Gets called on process.
		/// </summary>
		/// <param name="sourceFolderPath">
		/// The source path of the folder copied.
		/// </param>
		/// <returns>
		///	Cancel the processing if false is returned.
		/// </returns>
		bool OnProgressFolder(ZlpDirectoryInfo sourceFolderPath, ZlpDirectoryInfo destinationFolderPath);

		/// <summary>
		///	Gets called on process.
		/// </summary>
		/// <param name="sourceFilePath">
		/// The source path of the file copied.
		/// </param>
		/// <returns>
		///	Cancel the processing if false is returned.
		/// </returns>
		bool OnProgressFile(ZlpFileInfo sourceFilePath, ZlpFileInfo destinationFilePath);
	}
}
