/*
 * Exposes one read-only flag that work can poll to see whether cancellation is wanted.
 */
namespace NorvoFen.RuntimeBase.ThreadPooling;

public interface IAsynchronousCancel
{
    bool WantCancel { get; }
}
