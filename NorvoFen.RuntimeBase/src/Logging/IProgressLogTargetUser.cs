/*
 * User of a progress target; reports whether output stays open at the end.
 */
namespace NorvoFen.RuntimeBase.Logging;

public interface IProgressLogTargetUser
{
    bool KeepOutputWindowOpenAtEnd { get; }
}
