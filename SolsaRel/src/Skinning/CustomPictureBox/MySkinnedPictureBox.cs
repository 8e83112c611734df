/*
 * Picture box that tints its Image with ImageColor at runtime. Setting either property, and
 * creating the control, replace the base image with a colorized copy. The image stays unchanged in
 * design mode, when there is no image, or when the colour is empty or transparent.
 */
using System.Drawing;
using System.Windows.Forms;

namespace SolsaRel.Skinning.CustomPictureBox
{
  public class MySkinnedPictureBox : PictureBox
  {
    private Color _imageColor;

    public MySkinnedPictureBox()
    {
      ImageColor = SkinHelper.IconNormalColor;
    }

    protected override Padding DefaultMargin
    {
      get
      {
        return new Padding(0, 0, 0, 0);
      }
    }

    public Color ImageColor
    {
      get
      {
        return _imageColor;
      }
      set
      {
        _imageColor = value;
        applyColor();
      }
    }

    /// <summary>
    /// Hides the base property with new, so only assignments through a reference of this type are
    /// tinted; assignments through a PictureBox reference skip the colouring.
    /// </summary>
    public new Image Image
    {
      get
      {
        return base.Image;
      }
      set
      {
        base.Image = value;
        applyColor();
      }
    }

    protected override void OnCreateControl()
    {
      base.OnCreateControl();

      applyColor();
    }

    private void applyColor()
    {
      if (!DesignModeHelper.IsDesignMode)
      {
        if (Image != null)
        {
          if (ImageColor != Color.Empty)
          {
            if (ImageColor != Color.Transparent)
            {
              if (ImageColor != new Color())
              {
                // The tinted result is written to base.Image, which does not re-enter applyColor.
                base.Image = ImageColorizingHelper.ColorizeImage(this.Image, ImageColor);
              }
            }
          }
        }
      }
    }
  }
}
