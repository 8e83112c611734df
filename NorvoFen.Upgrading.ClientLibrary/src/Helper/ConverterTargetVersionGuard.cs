/*
 * Checks, before a conversion starts, that a converter module next to the executable exists and
 * shares the requested major version. Every failure throws InvalidOperationException with a German
 * message for the user that also states the project was not changed.
 */
using System;
using System.IO;
using System.Reflection;

namespace NorvoFen.Upgrading.ClientLibrary.Helper
{
    internal static class ConverterTargetVersionGuard
    {
        internal static void Validate(string executablePath, Version requestedVersion)
        {
            if (requestedVersion == null)
            {
                throw new InvalidOperationException("Die Zielversion für die Projektkonvertierung fehlt.");
            }

            // The module is looked for only in the executable's own folder.
            var converterModule = Path.Combine(Path.GetDirectoryName(executablePath), "NorvoFen.AppVersion.dll");
            if (!File.Exists(converterModule))
            {
                throw new InvalidOperationException(
                    "Das Konvertierungsmodul ist unvollständig. Bitte aktualisieren Sie NorvoFen und versuchen Sie es erneut. Das Projekt wurde nicht verändert.");
            }

            // GetAssemblyName reads the version from the file's metadata and can throw if the file
            // is not a valid assembly.
            ValidateVersions(AssemblyName.GetAssemblyName(converterModule).Version, requestedVersion);
        }

        internal static void ValidateVersions(Version converterVersion, Version requestedVersion)
        {
            // Only Major is compared, so a module at 17.2 passes for a requested 17.0, while 16.9
            // fails. requestedVersion must be non-null here; Validate ensures that, but direct
            // callers must ensure it too.
            if (converterVersion == null || converterVersion.Major != requestedVersion.Major)
            {
                throw new InvalidOperationException(
                    $"Das geladene Konvertierungsmodul gehört zu NorvoFen {converterVersion?.Major.ToString() ?? "unbekannt"}, benötigt wird Version {requestedVersion.Major}. " +
                    "Bitte aktualisieren Sie NorvoFen und versuchen Sie es erneut. Bleibt der Fehler bestehen, wenden Sie sich an den Support. Das Projekt wurde nicht verändert.");
            }
        }
    }
}
