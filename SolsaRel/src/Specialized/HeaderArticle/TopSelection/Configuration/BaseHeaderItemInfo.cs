/*
 * Public item data: an opaque Tag and the thumbnail drawn inside the frame.
 */
using System.Drawing;

namespace SolsaRel.Specialized.HeaderArticle.TopSelection.Configuration
{
    public class BaseHeaderItemInfo
    {
        public object Tag { get; set; }
        public Image ThumbnailImage { get; set; }
    }
}
