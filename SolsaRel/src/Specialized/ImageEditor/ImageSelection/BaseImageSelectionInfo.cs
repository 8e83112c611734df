/*
 * Holds one selectable entry: an image, tooltip text, an arbitrary tag and a TakeImageOwnership
 * flag.
 */
using System.Drawing;

namespace SolsaRel.Specialized.ImageEditor.ImageSelection
{
    public class BaseImageSelectionInfo
    {
        public object Tag { get; set; }

        public Image Image { get; set; }

        public bool TakeImageOwnership { get; set; }

        public string ToolTipText { get; set; }
    }
}
