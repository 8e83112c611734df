/*
 * A picture box locked to one resource image, X14, in auto-size mode over a transparent
 * background. Its SizeMode, Image and BackColor setters ignore the assigned value and store the
 * fixed one in the base. The getters return the fixed value, not the stored one. SizeMode and
 * Image are hidden with new, not overridden. A caller holding the control as a PictureBox
 * therefore reads and writes the base properties directly.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace SolsaRel.Skinning.CustomPictureBox
{
    [Designer("System.Windows.Forms.Design.PictureBoxDesigner, System.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    [ClassInterface(ClassInterfaceType.AutoDispatch)]
    [ComVisible(true)]
    [DefaultBindingProperty("Image")]
    [DefaultProperty("Image")]
    [Docking(DockingBehavior.Ask)]
    public class MyLoadingLightBigPictureBox : PictureBox
    {
        public MyLoadingLightBigPictureBox()
        {
            // These assignments go through the hiding properties, whose setters store the fixed
            // mode and image in the base.
            this.SizeMode = PictureBoxSizeMode.AutoSize;
            Image = SkinningResourcesHolder.X14;
            // Written through base, although the BackColor override would store Transparent
            // anyway.
            base.BackColor = Color.Transparent;
        }

        #region Modified properties

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public new PictureBoxSizeMode SizeMode
        {
            get
            {
                // Returns the constant, so it reports AutoSize even if the base mode was changed
                // through a PictureBox reference.
                return PictureBoxSizeMode.AutoSize;
            }
            set
            {
                base.SizeMode = PictureBoxSizeMode.AutoSize;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        public new Image Image
        {
            get
            {
                // Returns the resource directly, not base.Image.
                return SkinningResourcesHolder.X14;
            }

            set
            {
                base.Image = SkinningResourcesHolder.X14;
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override Color BackColor
        {
            get
            {
                return Color.Transparent;
            }

            set
            {
                base.BackColor = Color.Transparent;
            }
        }

        #endregion
    }
}
