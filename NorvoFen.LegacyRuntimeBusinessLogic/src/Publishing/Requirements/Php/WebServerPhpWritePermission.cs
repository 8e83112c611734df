/*
 * Holds one folder that a required app needs PHP to write to.
 */
namespace NorvoFen.LegacyRuntimeBusinessLogic.Publishing.Requirements.Php
{
    public sealed class WebServerPhpWritePermission
    {
        public string Folder { get; internal set; }
    }
}
