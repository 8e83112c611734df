/*
 * Copies a stop mark into a new instance. Colour and position are copied by value, while the Tag
 * reference is shared with the original.
 */
namespace SolsaRel.Specialized.Gradient.GradientSelection.Configuration
{
    internal static class GradientStopMarkExtensions
    {
        public static GradientStopMark Clone(this GradientStopMark stopMark)
        {
            return new GradientStopMark {Color = stopMark.Color, PercentagePosition = stopMark.PercentagePosition, Tag = stopMark.Tag};
        }
    }
}
