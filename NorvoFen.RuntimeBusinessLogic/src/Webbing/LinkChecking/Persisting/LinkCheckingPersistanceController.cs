/*
 * Stores link-check data as UTF-8 JSON in content/linkcheckresult.json below the project base
 * folder. Persist always deletes the existing file first and writes a new one only when data is
 * given, so passing null simply clears the stored data. Restore returns null when the file is
 * missing or empty.
 */
using Newtonsoft.Json;
using System.Text;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.LinkChecking.Persisting;

/// <summary>
/// Kümmert sich um die Persistenz dieser Datenstruktur
/// </summary>
internal sealed class LinkCheckingPersistanceController
{
    private readonly DirectoryInfo _projectBaseFolderPath;

    public LinkCheckingPersistanceController(DirectoryInfo projectBaseFolderPath) =>
        _projectBaseFolderPath = projectBaseFolderPath;

    /// <summary>
    /// The path is worked out again on each access from the base folder.
    /// </summary>
    private FileInfo? persistanceFilePath =>
        _projectBaseFolderPath.CombineFile("content", "linkcheckresult.json");

    public void Persist(LinkCheckingPersistanceData? data)
    {
        // The old file is removed first, so a null argument leaves no file at all.
        Invalidate();
        if (data is not null)
        {
            string json = JsonConvert.SerializeObject(data);
            persistanceFilePath.WriteAllText(json, Encoding.UTF8);
        }
    }

    public LinkCheckingPersistanceData? Restore()
    {
        FileInfo? file = persistanceFilePath;
        // A zero-length file counts as no data rather than being handed to the deserializer.
        if (file is not null && file.Exists && file.Length > 0)
        {
            string json = persistanceFilePath.ReadAllText(Encoding.UTF8);
            return JsonConvert.DeserializeObject<LinkCheckingPersistanceData>(json);
        }

        return null;
    }

    public void Invalidate() => persistanceFilePath.SafeDelete();
}
