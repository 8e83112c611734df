/*
 * A picture box locked to one resource image, X15, in auto-size mode over a transparent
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
    [ClassInterface(ClassInterfaceType.AutoDispatch)]
    [ComVisible(true)]
    [DefaultBindingProperty("Image")]
    [Docking(DockingBehavior.Ask)]
    [DefaultProperty("Image")]
    [Designer("System.Windows.Forms.Design.PictureBoxDesigner, System.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    public class MyLoadingLightSmallPictureBox : PictureBox
    {
        public MyLoadingLightSmallPictureBox()
        {
            // These assignments go through the hiding properties, whose setters store the fixed
            // mode and image in the base.
            this.SizeMode = PictureBoxSizeMode.AutoSize;
            Image = SkinningResourcesHolder.X15;
            // Written through base, although the BackColor override would store Transparent
            // anyway.
            base.BackColor = Color.Transparent;
        }

        #region Modified properties

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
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

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public new Image Image
        {
            get
            {
                // Returns the resource directly, not base.Image.
                return SkinningResourcesHolder.X15;
            }

            set
            {
                base.Image = SkinningResourcesHolder.X15;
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
