/*
 * Decides before a web project is opened whether it must be converted, and hands an actual
 * conversion to the converter process communication. CheckNeedConvert reads the stored database
 * and program versions through CoreDatabaseVersionChecker and fills a NeedConvertResultParameter
 * using WebProjectUpgradeHelper. It then rejects projects that are too old or too new by throwing
 * exceptions marked as displayable in a warning message box. CheckPerformConvert only forwards its
 * input.
 */
using System.Windows.Forms;
using NorvoFen.Upgrading.ClientLibrary.Converter.Information;
using NorvoFen.Upgrading.ClientLibrary.Converter.Invocation;
using NorvoFen.Upgrading.ClientLibrary.Converter.Internal.DatabaseVersion;
using NorvoFen.Upgrading.ClientLibrary.Helper;

namespace NorvoFen.Upgrading.ClientLibrary.Converter.Core;

public static class WebProjectUpgrader
{
    public static NeedConvertResultParameter CheckNeedConvert(NeedConvertInputParameter input)
    {
        var checker = new CoreDatabaseVersionChecker(input);
        var info = checker.CheckGetVersion();

        int dbVersion = info.CurrentDbVersion;
        Version? programVersion = info.CurrentProgramVersion;

        // The result is built before the range checks, so a MainVersion major above 17 makes
        // GetMajorUpgradeFromVersion throw before either check runs. If the database is current, a
        // lower program version alone needs conversion only when it is in an older major. For
        // example, 17.1 to 17.3 gives false.
        NeedConvertResultParameter output = new()
        {
            NeedConvert = (dbVersion < VersionNumbers.LatestWebProjectDatabaseVersion ||
                           (programVersion < input.MainVersion
                            && WebProjectUpgradeHelper.GetIsMajorVersionUpgrade(
                                programVersion,
                                input.MainVersion))),
            IsMajorVersionUpgrade =
                (WebProjectUpgradeHelper.GetIsMajorVersionUpgrade(dbVersion) ||
                 WebProjectUpgradeHelper.GetIsMajorVersionUpgrade(programVersion, input.MainVersion)),
            MajorUpgradeFromVersion = WebProjectUpgradeHelper.GetMajorUpgradeFromVersion(
                input.MainVersion, dbVersion),
            NeedLegacyConverter = info.IsLegacyDatabase || dbVersion < 242
        };

        const int lowestSupportedDbVersion = 199;
        const string lowestSupportedVersionText = "12.5";
        // Example: database version 198 is below 199, so an ApplicationException is thrown whose
        // text embeds a help link. Without a GetOnlineCommandUrl callback, url is null and the
        // href target is empty.
        if (dbVersion < lowestSupportedDbVersion)
        {
            string? url = input.GetOnlineCommandUrl?.Invoke("HowToUpgradeTooOldProjects");
            var ex = new ApplicationException("Das Projekt kann leider nicht geöffnet werden.\r\n\r\n" +
                                              "Sie können nur Projekte öffnen, die mit NorvoFen " +
                                              lowestSupportedVersionText + " oder neuer " +
                                              "erstellt wurden.\r\n\r\n" +
                                              $"<href={url}>" +
                                              $"Wie kann ich Projekte aus Versionen vor {lowestSupportedVersionText} konvertieren?" +
                                              "</href>");

            LocalMessageExceptionBoxHelper.MarkAsMessageBoxPossible(ex, MessageBoxIcon.Warning, MessageBoxButtons.OK,
                                                                    true);

            throw ex;
        }

        // A database version above LatestWebProjectDatabaseVersion is rejected after tracing, and
        // an equal version passes. The too-old check above runs first.
        int checkDbVersion = dbVersion;
        int messageVersion = VersionNumbers.LatestWebProjectDatabaseVersion;
        bool needToUpdateProgram = checkDbVersion > messageVersion;
        System.Diagnostics.Trace.TraceInformation(
            $"During Upgrade checking. Current version is '{checkDbVersion}'," +
            $"latest version is '{messageVersion}'. Too old: {needToUpdateProgram}.");

        if (needToUpdateProgram)
        {
            var ex = new MustUpdateProgramException(
                $"Sie können kein Projekt der Version {checkDbVersion} öffnen, weil es neuer ist als Version {messageVersion}. " +
                "Bitte aktualisieren Sie NorvoFen.");

            LocalMessageExceptionBoxHelper.MarkAsMessageBoxPossible(ex, MessageBoxIcon.Warning, MessageBoxButtons.OK,
                                                                    true);

            throw ex;
        }

        return output;
    }
    /// <summary>
    /// Passes the same input object to CoreConverterProcessCommunication and returns its result.
    /// </summary>
    public static PerformConvertResultParameter CheckPerformConvert(PerformConvertInputParameter input)
    {
        return CoreConverterProcessCommunication.CheckPerformConvert(input);
    }
}
