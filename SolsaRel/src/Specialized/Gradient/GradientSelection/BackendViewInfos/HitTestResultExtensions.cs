/*
 * Null-tolerant checks on whether a hit test landed on a stop mark.
 */
namespace SolsaRel.Specialized.Gradient.GradientSelection.BackendViewInfos
{
	internal static class HitTestResultExtensions
	{
		/// <summary>
		/// True on the stop-mark strip away from any mark.
		/// </summary>
		public static bool IsOnEmptyStopMarkArea(this HitTestResult r)
		{
			return r != null && r.IsOnStopMarkArea && r.StopMark == null;
		}

		public static bool IsOnStopMark(this HitTestResult one)
		{
			return one != null && one.StopMark != null;
		}
	}
}
