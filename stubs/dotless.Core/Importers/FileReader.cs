// Stand-in for dotless' file reader: the file system as the importer sees it.
using System.IO;

namespace dotless.Core.Importers
{
    public class FileReader
    {
        public bool DoesFileExist(string fileName) => File.Exists(fileName);

        public string GetFileContents(string fileName) => File.ReadAllText(fileName);
    }
}
