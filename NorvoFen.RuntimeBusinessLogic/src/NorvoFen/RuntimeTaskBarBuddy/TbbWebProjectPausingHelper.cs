/*
 * Project monitoring is paused by the presence of an empty marker file,
 * content/tbb-want-pause.json, under the project's base folder. Pausing creates the file,
 * unpausing deletes it, and the query and the throwing check test whether it exists.
 */
using NorvoFen.RuntimeBase.App;
using ZetaShortPaths;

namespace NorvoFen.RuntimeTaskBarBuddy;

internal static class TbbWebProjectPausingHelper
{
    private const string Subfolder = "content";
    private const string Filename = "tbb-want-pause.json";
    
    public static void PauseProjectMonitoring(string projectBaseFolderPath)
    {
        FileInfo? fi = ZspPathHelper.CombineFile(projectBaseFolderPath, Subfolder, Filename);
        // An existing marker is left untouched, because only its existence matters.
        if (fi is { Exists: true }) return;

        fi?.WriteAllText(string.Empty);
    }

    public static void UnpauseProjectMonitoring(string projectBaseFolderPath)
    {
        var path = ZspPathHelper.CombineFile(projectBaseFolderPath, Subfolder, Filename);
        path.SafeDelete();
    }

    public static bool WantPauseProjectMonitoring(string projectBaseFolderPath)
    {
        var path = ZspPathHelper.CombineFile(projectBaseFolderPath, Subfolder, Filename);
        return path.SafeExists();
    }

    public static void CheckThrowProjectMonitoringPaused(string projectBaseFolderPath)
    {
        // Returns quietly when no marker exists, and otherwise reports the folder in the thrown
        // exception.
        if (!WantPauseProjectMonitoring(projectBaseFolderPath)) return;
            throw new TbbWantPauseException($"Projekt '{projectBaseFolderPath}' ist zurzeit für den TBB pausiert.");
    }
}
