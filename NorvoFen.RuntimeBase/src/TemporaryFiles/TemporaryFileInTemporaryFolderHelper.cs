/*
 * Picks a path through TemporaryFileInTemporaryFolder and creates its folder if it is missing. It
 * then returns either the path of a file written with the given bytes or only the folder path.
 */
using System.IO;
using NorvoFen.CommonInterfaces;

namespace NorvoFen.RuntimeBase.TemporaryFiles;

public static class TemporaryFileInTemporaryFolderHelper
{
	public static string CreateFromContentWithExtension (byte[] content, string fileName)
	{
		var temporaryFile = new TemporaryFileInTemporaryFolder (fileName);

		if (!temporaryFile.FilePath.Directory.Exists)
		{
			temporaryFile.FilePath.Directory.Create ();
		}
		
		// WriteAllBytes overwrites any file already at that path.
		File.WriteAllBytes (temporaryFile.FilePath.FullName, content);
		return temporaryFile.FilePath.FullName;
	}

	public static string CreateFolderOnly ()
	{
		var temporaryFile = new TemporaryFileInTemporaryFolder ();

		if (!temporaryFile.FilePath.Directory.Exists)
		{
			temporaryFile.FilePath.Directory.Create ();
		}
		
		return temporaryFile.FilePath.DirectoryName;
	}
}
