/*
 * Version arithmetic used by WebProjectUpgrader.CheckNeedConvert to decide whether an upgrade
 * crosses a major version, and from which major version it starts. A null Version counts as a new
 * Version, so its Major is 0.
 */
namespace NorvoFen.Upgrading.ClientLibrary.Converter.Core;

public static class WebProjectUpgradeHelper
{
    public static bool GetIsMajorVersionUpgrade(int currentDbVersion)
    {
        return currentDbVersion <= 249;
    }

    /// <summary>
    /// Maps a database version to a major version using fixed thresholds that are checked in
    /// ascending order. For example, 210 is above 207 but not above 215, so the result is 13, and
    /// 251 falls through to 17. It throws first when mainVersion's major exceeds 17.
    /// </summary>
    public static int GetMajorUpgradeFromVersion(Version? mainVersion, int currentDbVersion)
    {
        if ((mainVersion ?? new()).Major > 17)
        {
            throw new Exception($"Sie müssen im Quelltext von 'NorvoFen.Upgrading.ClientLibrary.Converter.Core' " +
                                $"die Überprüfung der Hauptversion anpassen (ist {(mainVersion ?? new()).Major} [{mainVersion}]).");
        }

        // Je nach aktueller Version die Projekte auf die alte IA-DB-Struktur
        // hochstufen.

        if (currentDbVersion <= 207)
            return 12;
        if (currentDbVersion <= 215)
            return 13;
        if (currentDbVersion <= 228)
            return 14;
        if (currentDbVersion <= 242)
            return 15;
        if (currentDbVersion <= 249)
            return 16;
        return 17;
    }

    /// <summary>
    /// Compares only the major parts. For example, stored 16.2 and current 17.0 give true, while
    /// 17.1 and 17.3 give false.
    /// </summary>
    public static bool GetIsMajorVersionUpgrade(Version? storedProgrammVersion, Version? currentProgramVersion)
    {
        return (storedProgrammVersion ?? new()).Major < (currentProgramVersion ?? new()).Major;
    }
}
