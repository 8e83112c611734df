using System.Drawing;

namespace SolsaRel.Skinning
{
    /// <summary>
    /// Foreground colours of an element by state.
    /// </summary>
    public class StateColors
    {
        public Color Normal { get; set; }
        public Color Hover { get; set; }
        public Color Selected { get; set; }
        public Color HoverSelected { get; set; }
        public Color Disabled { get; set; }
    }
}
