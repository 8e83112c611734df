/*
 * Carries the outcome of one work item to its PostExecute callback; only Tag can be set outside
 * the assembly, and the work-item group fills in the rest.
 */
namespace NorvoFen.RuntimeBase.ThreadPooling
{
  public class ThreadQueuePostExecuteCallbackParameters
  {
    public object? Tag { get; set; }
    public bool IsCompleted { get; internal set; }
    public bool IsCanceled { get; internal set; }
    public object? State { get; internal set; }
    public object? Result { get; internal set; }
    public object? Exception { get; internal set; }
    public string Description { get; internal set; } = null!;
  }
}
