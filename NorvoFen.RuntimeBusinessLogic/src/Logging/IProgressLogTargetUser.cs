/*
 * Gives progress targets one read-only flag for keeping the output window open.
 */
namespace NorvoFen.RuntimeBusinessLogic.Logging
{
	public interface IProgressLogTargetUser
	{
		bool KeepOutputWindowOpenAtEnd { get; }
	}
}
