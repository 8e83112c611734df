using ZetaLongPaths;

namespace NorvoFen.LegacyRuntimeBase.TemporaryFiles
{
	/// <summary>
	/// Defines a temporary file that can be deleted.
	/// </summary>
	public interface ITemporaryFile
	{
		#region METHODS

		/// <summary>
		/// Deletes this file.
		/// </summary>
		void Delete();

		#endregion METHODS

		#region PROPERTIES

		/// <summary>
		/// Gets the file path.
		/// </summary>
		ZlpFileInfo FilePath
		{
			// The path stays set after Delete, though the file may no longer exist.
			get;
		}
		#endregion PROPERTIES
	}
}
