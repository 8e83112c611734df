// Stand-in for the Transitions library's TransitionType_Linear: constant speed over the duration.
using System;

namespace Transitions
{
	public class TransitionType_Linear : ITransitionType
	{
		public TransitionType_Linear(int transitionTime)
		{
			Duration = transitionTime;
		}

		public int Duration { get; }

		public double GetProgress(double elapsedMilliseconds)
		{
			return Duration <= 0 ? 1.0 : Math.Min(1.0, elapsedMilliseconds / Duration);
		}
	}
}
