namespace NorvoFen.Upgrading.ClientLibrary.Converter.Information;

/// <summary>
/// SAFE FOR MULTITHREADING.
/// </summary>
public sealed class NeedConvertInputParameter : IInputParameter
{
    /// <summary>
    /// Must be set before use. CheckNeedConvert compares the project's stored program version
    /// against it.
    /// </summary>
    public Version MainVersion { get; set; } = null!;

    /// <summary>
    /// Für den Portable-Start wird der Pfad zum Unterverzeichnis
    /// der .zpproject-Dateien übergeben!
    /// </summary>
    public string ProjectBaseFolderPath { get; set; } = null!;

    /// <summary>
    /// Gets a link target by key; "HowToUpgradeTooOldProjects" is used for the too-old message. If
    /// this is null, the link is empty.
    /// </summary>
    public Func<string?, string?>? GetOnlineCommandUrl { get; set; }

    public bool KeepTemporarySerializedFiles { get; set; }
    public string LogFolderLocation { get; set; } = null!;
    public Action<string>? LogAction { get; set; }

    /// <summary>
    /// Interface für 64-Bit-Programme, falls das 32-Bit-Addin nicht
    /// vorhanden ist.
    /// </summary>
    public Func<string>? CheckNeedDownload32BitMdbVersionReaderModule { get; set; } = null;

    /// <summary>
    /// This parameter solves the potential delay when accessing Access
    /// file to determine the database version.
    /// It will never access the database, continues blindly and relies
    /// on the database version stores in the project settings.
    /// </summary>
    public bool No32BitAccessChecking { get; set; }
}
