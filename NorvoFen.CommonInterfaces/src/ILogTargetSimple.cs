/*
 * Declares the minimal logging contract: plain, error and warning messages, with no level.
 */
namespace NorvoFen.CommonInterfaces
{
    public interface ILogTargetSimple
    {
        void Log(string text);
        void LogError(string text);
        void LogWarning(string text);
    }
}
