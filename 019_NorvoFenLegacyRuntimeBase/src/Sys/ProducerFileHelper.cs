using ZetaLongPaths;

namespace NorvoFen.LegacyRuntimeBase.Sys
{
	/// <summary>
	/// File and folder helpers of the legacy runtime.
	/// </summary>
	public static class ProducerFileHelper
	{
		/// <summary>
		/// Creates the folder (with its parents) if it does not exist yet; returns it.
		/// </summary>
		public static ZlpDirectoryInfo CheckCreateFolder(ZlpDirectoryInfo folder)
		{
			if (!folder.Exists)
			{
				folder.Create();
			}

			return folder;
		}
	}
}
