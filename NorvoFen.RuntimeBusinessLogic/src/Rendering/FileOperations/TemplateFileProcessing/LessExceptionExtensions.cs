/*
 * Append one entry to a LessException's list: AddError with IsError set, AddWarning with it
 * cleared; entries keep the order of the calls, and duplicates are kept.
 */
namespace NorvoFen.RuntimeBusinessLogic.Rendering.FileOperations.TemplateFileProcessing
{
    public static class LessExceptionExtensions
    {
        public static void AddError(this LessException exception, string msg) => exception.ErrorsOrWarnings.Add(new LessException.ErrorOrWarningInfo()
        {
            Message = msg,
            IsError = true
        });

        public static void AddWarning(this LessException exception, string msg) => exception.ErrorsOrWarnings.Add(new LessException.ErrorOrWarningInfo()
        {
            Message = msg,
            IsError = false
        });
    }
}
