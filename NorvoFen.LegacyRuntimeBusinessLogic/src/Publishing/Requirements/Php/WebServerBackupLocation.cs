/*
 * Holds one folder path, built from a required write permission's folder.
 */
namespace NorvoFen.LegacyRuntimeBusinessLogic.Publishing.Requirements.Php
{
    public class WebServerBackupLocation
    {
        public string Folder { get; internal set; }
    }
}
