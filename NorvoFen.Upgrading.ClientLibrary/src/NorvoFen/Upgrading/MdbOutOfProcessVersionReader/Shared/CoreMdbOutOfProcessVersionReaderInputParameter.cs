/*
 * Lists the inputs for reading version data from an MDB file as plain properties: the file path, a
 * stdio capture flag, an external upgrade file path, and the temporary paths for log, result,
 * exception and error message output.
 */
namespace NorvoFen.Upgrading.MdbOutOfProcessVersionReader.Shared
{
    internal sealed class CoreMdbOutOfProcessVersionReaderInputParameter
    {
        public string MdbFilePath { get; set; }

        public bool DoNotCaptureStdio { get; set; }

        public string ExternalUpgradeFilePath { get; set; }

        #region Logging

        public string LogFolderLocation { get; set; }

        public string TempErrorLogFilePath { get; set; }

        public string TempResultFilePath { get; set; }

        public string TempErrorExceptionFilePath { get; set; }

        public string TempErrorMessageFilePath { get; set; }

        #endregion Logging
    }
}
