/*
 * Exposes an exception handler and the CheckAsyncStopProcessing method for asynchronous
 * processing.
 */
namespace NorvoFen.RuntimeBusinessLogic.Gui;

public interface IGuiServices
{
    IExceptionHandler ExceptionHandler { get; }

    void CheckAsyncStopProcessing();
}
