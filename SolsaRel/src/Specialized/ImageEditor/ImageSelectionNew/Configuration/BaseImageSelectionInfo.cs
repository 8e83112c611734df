/*
 * Public data for one selectable image: a thumbnail that may be null, tooltip text and a free Tag.
 */
using System.Drawing;

namespace SolsaRel.Specialized.ImageEditor.ImageSelectionNew.Configuration
{
    public class BaseImageSelectionInfo
    {
        public object Tag { get; set; }

        public Image ThumbnailImage { get; set; }
        public string ToolTipText { get; set; }
    }
}
