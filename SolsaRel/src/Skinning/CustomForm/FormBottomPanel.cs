/*
 * A bottom strip for forms, drawn by the base image panel from the X01 resource with 2-pixel
 * margins. Its padding is fixed at (12,8,7,1), its height is pinned to the image height, and its
 * width may range from 0 to 16384. The getters and setters ignore assigned values, so neither code
 * nor the designer can change these values. The attributes hide the overridden properties from the
 * property grid and keep them out of designer-generated code.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SolsaRel.Specialized.Custom;

namespace SolsaRel.Skinning.CustomForm
{
    public class FormBottomPanel : Custom9X9ImagePanel
    {
        /// <summary>
        /// Assigned once in the constructor. Both DefaultPadding and the Padding getter return this
        /// value.
        /// </summary>
        private readonly Padding _padding;

        public FormBottomPanel()
        {
            base.IntelligentBackgroundImage = SkinningResourcesHolder.X01;
            base.IntelligentMargins = new Padding(2, 2, 2, 2);
            // _padding is assigned first, because the Padding setter ignores its argument and
            // sends _padding to base.Padding.
            Padding = _padding = new Padding(12, 8, 7, 1);
            // Mono's layout does not read the size limits below, so the height is set here too.
            Height = SkinningResourcesHolder.X01.Height;
        }

        protected override Padding DefaultPadding
        {
            get { return _padding; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public new Padding Padding
        {
            get { return _padding; }
            // The assigned value is discarded. Every write reapplies the fixed padding, so
            // base.Padding stays at (12,8,7,1).
            set { base.Padding = _padding; }
        }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override Image IntelligentBackgroundImage
        {
            get { return base.IntelligentBackgroundImage; }
            set { base.IntelligentBackgroundImage = value; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override Padding IntelligentMargins
        {
            get { return base.IntelligentMargins; }
            set { base.IntelligentMargins = value; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override Size MinimumSize
        {
            // Whatever the setter stored in the base is not reported back. The minimum is always
            // width 0 and the X01 image height.
            get { return new Size(0, SkinningResourcesHolder.X01.Height); }
            set { base.MinimumSize = value; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override Size MaximumSize
        {
            // The maximum width is 16384 and the height equals the image height. Together with
            // MinimumSize, this pins the panel's height.
            get { return new Size(16384, SkinningResourcesHolder.X01.Height); }
            set { base.MaximumSize = value; }
        }
    }
}
