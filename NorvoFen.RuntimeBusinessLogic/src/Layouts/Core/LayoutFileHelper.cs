/*
 * Checks whether a path exists in a folder that holds layout.json, and treats unsupported or
 * overlong paths as invalid.
 */
using ZetaShortPaths;
namespace NorvoFen.RuntimeBusinessLogic.Layouts.Core;

public static class LayoutFileHelper
	{
		public static bool IsValidLayoutPath(ZspFileOrDirectoryInfo path)
		{
			try
			{
				return path.Exists && path.Directory.Exists && path.Directory.CombineFile("layout.json").Exists;
			}
			catch (NotSupportedException)
			{
				return false;
			}
			catch (PathTooLongException)
			{
				return false;
			}
		}
	}
