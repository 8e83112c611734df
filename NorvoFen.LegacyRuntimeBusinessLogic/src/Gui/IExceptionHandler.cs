/*
 * A single-method contract for showing an exception.
 */
using System;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Gui
{
    public interface IExceptionHandler
    {
        void ShowException(Exception exception);
    }
}
