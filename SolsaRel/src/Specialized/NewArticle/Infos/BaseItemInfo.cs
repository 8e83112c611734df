/*
 * Data for one selectable item: caption, tooltip, image, sort position and an attached object;
 * ToString returns the caption.
 */
using System.Drawing;

namespace SolsaRel.Specialized.NewArticle.Infos {
    public class BaseItemInfo {
        public int OrderPosition { get; set; }
        public object Tag { get; set; }
        public string Text { get; set; }
        public string ToolTipText { get; set; }
        public Image Image { get; set; }

        public override string ToString() {
            return Text;
        }
    }
}
