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
    /// <summary>
    /// Name of the per-project settings file that is kept out of synchronisation.
    /// </summary>
    private const string FileName = "syncsettings.json";

    public NonSyncedProjectLocalStorageController(DirectoryInfo projectBaseFolderPath)
    {
    }

    /// <summary>
    /// Defaults to true; controllers that share this instance flush each setting change immediately
    /// unless this is switched off.
    /// </summary>
    public bool AutoPersist
    {
        get;
        set;
    } = true;
}
