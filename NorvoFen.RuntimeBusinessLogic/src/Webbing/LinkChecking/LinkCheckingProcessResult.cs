/*
 * The outcome of a link check: the items found, or the exception raised.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.LinkChecking;

public sealed class LinkCheckingProcessResult
{
    public List<ProgressInfo>? ResultItems { get; set; }
    public Exception? Exception { get; set; }
}
