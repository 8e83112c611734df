/*
 * Allow is 0, so default(ProgressGuiMode) allows the progress GUI.
 */
namespace NorvoFen.RuntimeBusinessLogic.BuildPublish.Build;
public enum ProgressGuiMode
{
    Allow,
    DontAllow
}
