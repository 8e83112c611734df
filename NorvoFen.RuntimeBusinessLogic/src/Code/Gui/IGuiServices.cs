/*
 * Bundles the user-interface services a caller may need: exception display, message boxes and an
 * asynchronous stop check.
 */
namespace NorvoFen.RuntimeBusinessLogic.Code.Gui {
    public interface IGuiServices {
        IExceptionHandler ExceptionHandler { get; }
        IMessageBoxProvider MessageBoxProvider { get; }
        void CheckAsyncStopProcessing();
    }
}
