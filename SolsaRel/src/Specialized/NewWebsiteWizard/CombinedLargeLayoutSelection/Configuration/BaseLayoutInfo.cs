using System.Drawing;

namespace SolsaRel.Specialized.NewWebsiteWizard.CombinedLargeLayoutSelection.Configuration
{
    /// <summary>
    /// One layout offered by the new-website wizard: its title, its colour variants and the images
    /// shown when it has none or over its preview.
    /// </summary>
    public class BaseLayoutInfo
    {
        public string Text { get; set; }
        public object Tag { get; set; }
        public BaseVariantInfo[] VariantInfos { get; set; }
        public Image NoVariantsImage { get; set; }
        public Image OverlayImage { get; set; }
    }
}
