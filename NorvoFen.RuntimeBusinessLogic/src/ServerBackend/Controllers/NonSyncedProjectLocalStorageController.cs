/*
 * Keeps named JSON values for a project in syncsettings.json in its base folder. The values
 * property reads the file on first access and caches the object. Each indexer write saves the
 * whole object when AutoPersist is on; otherwise the caller must call Persist. Without a folder,
 * values live only in memory.
 */
using System.IO;
using ZetaShortPaths;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.ServerBackend.Controllers;

/// <summary>
/// Siehe Specs/Architektur/Projektspezifische_Einstellungen.md
/// </summary>
public sealed class NonSyncedProjectLocalStorageController
{
    private const string FileName = "syncsettings.json";

    private readonly FileInfo _filePath;
    private JObject _values;

    public NonSyncedProjectLocalStorageController(DirectoryInfo projectBaseFolderPath)
    {
        // Stays null when no folder is given, which makes Persist a no-op.
        _filePath = projectBaseFolderPath?.CombineFile(FileName);
    }

    public bool AutoPersist
    {
        get;
        set;
    } = true;

    /// <summary>
    /// A value of the project's own sync state (kept in the project folder, not synced itself);
    /// null when not set.
    /// </summary>
    public JToken this[string name]
    {
        // A name that isn't set gives null.
        get => values[name];
        set
        {
            values[name] = value;
            if (AutoPersist)
            {
                Persist();
            }
        }
    }

    public void Persist()
    {
        if (_filePath != null)
        {
            // Creates the project folder first if needed, so the first write into a new folder
            // doesn't fail; the file is rewritten as a whole.
            _filePath.Directory?.Create();
            File.WriteAllText(_filePath.FullName, values.ToString(Formatting.Indented));
        }
    }

    /// <summary>
    /// A missing file starts an empty object, while a malformed file makes JObject.Parse throw on
    /// first access.
    /// </summary>
    private JObject values =>
        _values ??= _filePath != null && _filePath.Exists ? JObject.Parse(File.ReadAllText(_filePath.FullName)) : new JObject();
}
