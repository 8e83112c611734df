// Stand-in for the Transitions library's TransitionType_Acceleration: starts slowly, speeds up to the end.
using System;

namespace Transitions
{
	public class TransitionType_Acceleration : ITransitionType
	{
		public TransitionType_Acceleration(int transitionTime)
		{
			Duration = transitionTime;
		}

		public int Duration { get; }

		public double GetProgress(double elapsedMilliseconds)
		{
			var t = Duration <= 0 ? 1.0 : Math.Min(1.0, elapsedMilliseconds / Duration);
			return t * t;
		}
	}
}
