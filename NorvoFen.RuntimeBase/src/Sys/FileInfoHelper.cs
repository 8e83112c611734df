/*
 * Creates a FileInfo for a non-empty path, and returns null for a null or empty name instead of
 * throwing.
 */
using System.IO;
using NorvoFen.CommonInterfaces;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBase.Sys;

public static class FileInfoHelper
{
	public static FileInfo Construct (string fileName)
	{
		if (!string.IsNullOrEmpty (fileName))
		{
			return new FileInfo (fileName);
		}

		return null;
	}
}
