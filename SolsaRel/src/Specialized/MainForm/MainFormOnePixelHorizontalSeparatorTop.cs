/*
 * A panel docked to the top, used as a one-pixel horizontal line colored with
 * SkinHelper.MainFormBelowRibbonSeparatorColor. BackColor, Text, the size limits and TabStop are
 * pinned: their getters return fixed values whatever is assigned, and these properties are hidden
 * from the designer so they are not serialized.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using SolsaRel.Skinning;
using SolsaRel.Specialized.Custom;


namespace SolsaRel.Specialized.MainForm
{


    public class MainFormOnePixelHorizontalSeparatorTop : CustomUniColorPanel
    {
        public MainFormOnePixelHorizontalSeparatorTop()
            : base()
        {
            this.BackColor = SkinHelper.MainFormBelowRibbonSeparatorColor;
            this.Dock = DockStyle.Top;
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override Color BackColor
        {
            get
            {
                return SkinHelper.MainFormBelowRibbonSeparatorColor;
            }
            set
            {
                // Any assigned color is replaced by the skin separator color, so the line cannot
                // be recolored per instance.
                base.BackColor = SkinHelper.MainFormBelowRibbonSeparatorColor;
            }
        }

        public override string Text
        {
            get
            {
                return string.Empty;
            }
            set
            {
                base.Text = string.Empty;
            }
        }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override Size MinimumSize
        {
            get
            {
                // A minimum of 10x1 and a maximum of 16384x1 fix the height at one pixel while the
                // width can range from 10 to 16384.
                return new Size(10, 1);
            }
            set
            {
                base.MinimumSize = value;
            }
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public override Size MaximumSize
        {
            get
            {
                return new Size(16384, 1);
            }
            set
            {
                base.MaximumSize = value;
            }
        }
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool TabStop
        {
            get { return false; }
            // Always false, so the line never receives keyboard focus by tabbing.
            set { base.TabStop = false; }
        }
    }
}
