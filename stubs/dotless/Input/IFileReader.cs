// Stands in for the dotless LESS compiler (not served): how the importer reads imported files.
namespace dotless.Core.Input
{
    public interface IFileReader
    {
        bool DoesFileExist(string fileName);
        string GetFileContents(string fileName);
    }
}
