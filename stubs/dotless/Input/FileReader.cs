// Stands in for the dotless LESS compiler (not served): reads imported files from the disk.
using System.IO;

namespace dotless.Core.Input
{
    public class FileReader : IFileReader
    {
        public bool DoesFileExist(string fileName) => File.Exists(fileName);

        public string GetFileContents(string fileName) => File.ReadAllText(fileName);
    }
}
