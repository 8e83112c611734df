/*
 * Two ways to run work. Enqueue is zero and so is the default value.
 */
namespace NorvoFen.RuntimeBase.ThreadPooling;

public enum ThreadPoolUsage
{
    Enqueue,
    CallDirectly
}
