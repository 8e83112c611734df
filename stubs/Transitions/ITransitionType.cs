// Stand-in for the Transitions library's ITransitionType: how far a transition is after some time.
namespace Transitions
{
	public interface ITransitionType
	{
		/// <summary>Duration of the transition in milliseconds.</summary>
		int Duration { get; }

		/// <summary>Share of the way done (0..1) after elapsed milliseconds.</summary>
		double GetProgress(double elapsedMilliseconds);
	}
}
