/*
 * Sink that receives upgrade messages at warning, info and error level.
 */
namespace NorvoFen.LegacyRuntimeBusinessLogic.Upgrading.Web;

public interface IUpgradeInfoSink
{
	void LogWarning(string message);

	void LogInfo(string message);

	void LogError(string message);
}
