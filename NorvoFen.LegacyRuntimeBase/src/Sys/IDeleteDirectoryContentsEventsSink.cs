using ZetaLongPaths;

namespace NorvoFen.LegacyRuntimeBase.Sys
{
	/// <summary>
	/// Describes behaviour of an event sink taking part
	/// in directory deletion.
	/// </summary>
	public interface IDeleteDirectoryContentsEventsSink
	{
		/// <summary>
		/// Invoked while (deep) deleting folders.
		/// </summary>
		/// <param name="filePath"></param>
		/// <returns></returns>
		bool OnProgressFile(ZlpFileInfo filePath);

		/// <summary>
		/// Invoked while (deep) deleting folders.
		/// </summary>
		/// <param name="folderPath"></param>
		/// <returns></returns>
		bool OnProgressFolder(ZlpDirectoryInfo folderPath);
	}
}
