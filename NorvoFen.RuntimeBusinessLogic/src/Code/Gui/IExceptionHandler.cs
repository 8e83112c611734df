/*
 * Contract for showing an exception to the user through one method.
 */
namespace NorvoFen.RuntimeBusinessLogic.Code.Gui {
    using System;

    public interface IExceptionHandler {
        void ShowException(Exception x);
    }
}
