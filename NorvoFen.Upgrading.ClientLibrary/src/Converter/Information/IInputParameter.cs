/*
 * Logging and temporary-file options that NeedConvertInputParameter and
 * PerformConvertInputParameter both implement.
 */
namespace NorvoFen.Upgrading.ClientLibrary.Converter.Information;

/// <summary>
/// SAFE FOR MULTITHREADING.
/// </summary>
public interface IInputParameter
{
    bool KeepTemporarySerializedFiles { get; set; }
    string LogFolderLocation { get; set; }
    Action<string> LogAction { get; set; }
}
