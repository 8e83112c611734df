/*
 * Carries a hit-test outcome: the tested point, which strip it fell in, and the matched stop mark,
 * which stays null if none matched.
 */
using System.Drawing;

using SolsaRel.Specialized.Gradient.GradientSelection.BackendInfos;

namespace SolsaRel.Specialized.Gradient.GradientSelection.BackendViewInfos
{
    internal class HitTestResult
    {
        public Point Location { get; set; }
        public bool IsOnGradientArea { get; set; }
        public bool IsOnStopMarkArea { get; set; }
        public BackendStopMarkWrapper StopMark { get; set; }
    }
}
