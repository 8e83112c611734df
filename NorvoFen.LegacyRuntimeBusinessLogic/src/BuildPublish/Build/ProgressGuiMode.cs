/*
 * Two values: Allow, the zero default, and DontAllow.
 */
namespace NorvoFen.LegacyRuntimeBusinessLogic.BuildPublish.Build
{
    public enum ProgressGuiMode
    {
        Allow = 0,
        DontAllow
    }
}
