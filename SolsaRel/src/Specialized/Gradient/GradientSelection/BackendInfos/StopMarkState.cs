using System;

namespace SolsaRel.Specialized.Gradient.GradientSelection.BackendInfos
{
    /// <summary>
    /// Pressed marks the selected (or dragged) stop mark, Hover the one under the mouse.
    /// </summary>
    [Flags]
    internal enum StopMarkState
    {
        None = 0,
        Hover = 1,
        Pressed = 2
    }
}
