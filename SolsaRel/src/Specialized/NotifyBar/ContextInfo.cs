using System.Drawing;

namespace SolsaRel.Specialized.NotifyBar
{
    /// <summary>
    /// The look of a bar for one NotifyBarIcon.
    /// </summary>
    internal sealed class ContextInfo
    {
        public Image Icon { get; set; }
        public Color IconColor { get; set; }
        public Image BackgroundImage { get; set; }
        public Color TextColor { get; set; }
        public Color LinkColor { get; set; }
        public Color CloseColor { get; set; }
    }
}
