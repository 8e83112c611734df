/*
 * Options for one conversion run, handed by WebProjectUpgrader.CheckPerformConvert to
 * CoreConverterProcessCommunication. IsMajorVersionUpgrade, NeedLegacyConverter,
 * MajorUpgradeFromVersion and Force match NeedConvertResultParameter by name and type, so a
 * CheckNeedConvert result can be copied across. String properties without an initializer start as
 * null.
 */
namespace NorvoFen.Upgrading.ClientLibrary.Converter.Information;

/// <summary>
/// THREADING: Not secured for more than 1 conversion at once!
/// </summary>
public sealed class PerformConvertInputParameter : IInputParameter
{
    public string WebProjectFileOrFolderPath { get; set; }
    public Version MainVersion { get; set; }
    public string AlternativePackagingBaseFolderPath { get; set; } = null;
    public string EntryAssemblyFilePath { get; set; } = null!;
    /// <summary>
    /// ParentProcessID and ParentWindowHandle identify the calling process and its window. The
    /// handle is a native-sized integer, so it fits both 32-bit and 64-bit processes.
    /// </summary>
    public int ParentProcessID { get; set; }
    public nint ParentWindowHandle { get; set; }
    public bool IsMajorVersionUpgrade { get; set; }
    public bool NeedLegacyConverter { get; set; }
    public bool KeepTemporaryProjectOnError { get; set; }
    public bool IgnoreValidationErrors { get; set; }
    public int MajorUpgradeFromVersion { get; set; }
    public bool Force { get; set; }
    /// <summary>
    /// Nullable, so leaving it unset stays distinguishable from an explicit false.
    /// </summary>
    public bool? ShowUI { get; set; }
    public bool KeepTemporarySerializedFiles { get; set; }
    public bool NoMoveBeforeAndAfterConverting { get; set; }
    public bool RebuildAtTheEnd { get; set; }
    public bool Validate { get; set; }
    public bool DisableCheckForAllowedLayout { get; set; }
    public bool UseTemplateAsLayoutIfNoLayout { get; set; }
    public bool CheckRenameLocalWidgetReferences { get; set; }
    public string DestinationProjectBaseFolderPath { get; set; }
    public bool NoCreateOrDeleteVariantIfNotPresent { get; set; }
    public bool ForceStartBackup { get; set; }
    public bool ForceRealWebProjectBaseFolder { get; set; }
    public string SkinName { get; set; }
    public bool DoNotCaptureStdio { get; set; }
    public string RootInstallationFolderPath { get; set; }
    public string LogFolderLocation { get; set; } = null!;
    public Action<string>? LogAction { get; set; }

    /// <summary>
    /// Alle Standardausgaben des Converter-Prozesses werden durchgereicht.
    /// </summary>
    public Action<string>? ProgressAction { get; set; }
}
