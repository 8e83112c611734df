using System.Drawing;

namespace SolsaRel.Specialized.LayoutDesigner.CombinedLargeLayoutSelection.Configuration
{
    /// <summary>
    /// One layout offered by the layout designer: its caption, its preview and up to two overlays
    /// drawn over the preview.
    /// </summary>
    public class BaseLayoutInfo
    {
        public string Text { get; set; }
        public object Tag { get; set; }
        public Image LayoutImage { get; set; }
        public Image NoVariantsImage { get; set; }
        public Image OverlayImage { get; set; }
        public Image OverlayImage2 { get; set; }
    }
}
