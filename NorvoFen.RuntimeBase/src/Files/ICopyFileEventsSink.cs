/*
 * Receives copy progress as a source path and a byte count.
 */
namespace NorvoFen.RuntimeBase.Files;

public interface ICopyFileEventsSink
{
    void OnProgress(string sourcePath, int totalBytes);
}
