using SolsaRel.Specialized.Gradient.GradientSelection.Configuration;

namespace SolsaRel.Specialized.Gradient.GradientSelection.BackendInfos
{
    /// <summary>
    /// A stop mark of the control together with its paint state.
    /// </summary>
    internal class BackendStopMarkWrapper
    {
        public GradientStopMark UnderlyingStopMark { get; set; }
        public StopMarkState State { get; set; }
        public object Tag { get; set; }
    }
}
