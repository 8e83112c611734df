/*
 * Bundles an exception handler with a check for asynchronous stop processing.
 */
namespace NorvoFen.LegacyRuntimeBusinessLogic.Gui
{
    public interface IGuiServices
    {
        IExceptionHandler ExceptionHandler { get; }
        void CheckAsyncStopProcessing();
    }
}
