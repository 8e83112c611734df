/*
 * Holds the colors and font for an image editor's item list, covering the normal, selected and
 * hover states. It is only data and has no logic. Each Color stays Color.Empty and Font stays null
 * until the property is assigned.
 */
using System.Drawing;

namespace SolsaRel.Specialized.ImageEditor
{
    public class ImageEditorAppearanceInfo
    {
        public ImageEditorAppearanceInfo()
        {
        }

        public Color BackgroundColor { get; set; }
        public Font Font { get; set; }
        public Color NormalItemTextColor { get; set; }
        public Color NormalItemBackgroundColor { get; set; }
        public Color SelectedItemTextColor { get; set; }
        public Color SelectedItemBackgroundColor { get; set; }
        public Color NormalHoverItemTextColor { get; set; }
        public Color NormalHoverItemBackgroundColor { get; set; }
        public Color SelectedHoverItemTextColor { get; set; }
        public Color SelectedHoverItemBackgroundColor { get; set; }
    }
}
