/*
 * Marks objects that can report whether they are empty.
 */
namespace NorvoFen.RuntimeBase.Model;

public interface IEmpty
{
    bool IsEmpty { get; }
}
