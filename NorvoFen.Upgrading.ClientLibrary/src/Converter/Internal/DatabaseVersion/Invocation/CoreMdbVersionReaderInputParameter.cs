/*
 * Carries the settings for one out-of-process MDB version read: the file to read, where and how to
 * log, an optional module path, and flags for stdio capture and keeping temporary files.
 */
using System;

namespace NorvoFen.Upgrading.ClientLibrary.Converter.Internal.DatabaseVersion.Invocation;

internal sealed class CoreMdbVersionReaderInputParameter
{
    public string MdbFilePath { get; set; } = null!;
    public bool DoNotCaptureStdio { get; set; }
    public string? ExternalUpgradeFilePath { get; set; }
    public string? LogFolderLocation { get; set; }
    public string TempErrorLogFilePath { get; set; } = null!;
    public bool KeepTemporarySerializedFiles { get; set; }
    public Action<string>? LogAction { get; set; }
}
