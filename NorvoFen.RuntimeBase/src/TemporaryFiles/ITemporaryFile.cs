/*
 * Contract for a temporary file, with one member that deletes it.
 */
namespace NorvoFen.RuntimeBase.TemporaryFiles;

public interface ITemporaryFile
{
    void Delete();
}
