/*
 * Receives upgrade messages at three levels: warning, info and error.
 */
namespace NorvoFen.Upgrading.NewConverterRuntime.Upgrading.Helper;

public interface IUpgradeInfoSink
{
    /// Warning.
    void LogWarning(string message);

    /// General Info
    void LogInfo(string message);

    /// Error
    void LogError(string message);
}
