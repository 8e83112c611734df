/*
 * Treats a string as a valid path only if it is non-blank, parses with GetFullPath and is
 * absolute; any exception means invalid.
 */
namespace NorvoFen.DevConverter.Main;

using System;
using System.IO;
using ZetaLongPaths;

internal static class DevPathHelper
{
	public static bool IsValidPath(string path)
	{
		if (string.IsNullOrWhiteSpace(path)) { return false; }

		try
		{
			Path.GetFullPath(path);
			return ZlpPathHelper.IsAbsolutePath(path);
		}
		catch (Exception)
		{
			return false;
		}
	}
}
