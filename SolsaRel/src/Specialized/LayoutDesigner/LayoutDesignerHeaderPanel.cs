/*
 * Panel whose background always follows the skin's dialog background color; it is set at
 * construction and re-applied on every BackColor read or write.
 */
using System.ComponentModel;
using System.Drawing;
using SolsaRel.Skinning;
using SolsaRel.Specialized.Custom;

namespace SolsaRel.Specialized.LayoutDesigner
{
    public class LayoutDesignerHeaderPanel : CustomUniColorPanel
    {
        public LayoutDesignerHeaderPanel()
        {
            base.BackColor = SkinHelper.DialogBackgroundColor;
            base.Text = string.Empty;
        }

        [Browsable(false),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
        EditorBrowsable(EditorBrowsableState.Never)]
        public override Color BackColor
        {
            get { return SkinHelper.DialogBackgroundColor; }
            // Any assigned value is discarded, but the skin color is still passed to the base
            // setter.
            set { base.BackColor = SkinHelper.DialogBackgroundColor; }
        }
    }
}
