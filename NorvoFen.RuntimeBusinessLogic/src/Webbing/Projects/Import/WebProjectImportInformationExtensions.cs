/*
 * Derives where an import reads from and what the web is called, depending on whether
 * ProducerFileHelper.IsFilePath treats SourceUrl as a file path.
 */
using System.IO;
using NorvoFen.RuntimeBase.Files;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Import
{
    public static class WebProjectImportInformationExtensions
    {
        public static bool IsLocalSource(this WebProjectImportInformation infos)
        {
            return ProducerFileHelper.IsFilePath(infos.SourceUrl);
        }
        public static DirectoryInfo ImportSourceFolderPath(this WebProjectImportInformation infos)
        {
            return new DirectoryInfo(IsLocalSource(infos)
                ? infos.SourceUrl
                : infos.TempPath);
        }

        public static string WebName(this WebProjectImportInformation infos)
        {
            if (!string.IsNullOrWhiteSpace(infos.WebNameOverride))
            {
                return infos.WebNameOverride.Trim();
            }
            if (!infos.IsLocalSource())
            {
                // Keeps only the host name, so the scheme, port and path of the source URL do not
                // appear in the web name.
                return new System.Uri(infos.SourceUrl).Host;
            }

            // DirectoryInfo.Name yields the last path segment, so a source folder ending in "site"
            // names the web "site".
            return new DirectoryInfo(infos.SourceUrl).Name;
        }
    }
}
