using System.Drawing;

namespace SolsaRel.Specialized.NewWebsiteWizard.CombinedLargeLayoutSelection.Configuration
{
    /// <summary>
    /// One colour variant of a layout: its colour swatch, its name and the preview it shows.
    /// </summary>
    public class BaseVariantInfo
    {
        public string Text { get; set; }
        public object Tag { get; set; }
        public Color Color { get; set; }
        public Image PreviewImageLarge { get; set; }
    }
}
