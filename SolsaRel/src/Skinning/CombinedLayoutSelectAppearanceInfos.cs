using System.Drawing;

namespace SolsaRel.Skinning
{
    /// <summary>
    /// Appearance of the combined layout and variant selection of the new-website wizard and the
    /// layout designer.
    /// </summary>
    public class CombinedLayoutSelectAppearanceInfos
    {
        public Color BackgroundColor { get; set; }
    }
}
