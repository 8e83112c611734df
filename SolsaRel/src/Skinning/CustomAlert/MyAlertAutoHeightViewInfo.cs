/*
 * Lays out a DevExpress alert form, replacing the stock caption and image placement with fixed
 * indents. Calculate runs the base steps in order but substitutes its own caption pass, which
 * measures the caption (HTML or plain) in a width bounded by the image on the left and by the
 * client edge or the right-hand control box. The result is written back under the name
 * captionRectangle so that the later base steps and RealFormHeight read it. RealFormHeight then
 * adds the caption, text, image and button sizes into one form height.
 */
using DevExpress.Skins;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.Utils.Text;
using DevExpress.XtraBars.Alerter;
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using SolsaRel.General;

namespace SolsaRel.Skinning.CustomAlert
{
  public class MyAlertAutoHeightViewInfo : AlertAutoHeightViewInfo
  {
    private const int MyTopIndent = 16;
    private const int MyLeftIndent = 16;
    private const int MyTextIndent = 8;
    /// <summary>
    /// Negative, so RealFormHeight shrinks the form by 16 pixels.
    /// </summary>
    private const int MyBottomTextIndent = -16;

    public MyAlertAutoHeightViewInfo(AlertFormCore form)
      : base(form)
    {
    }

    /// <summary>
    /// The caption is computed before the text rectangle, and PatchFormHeight runs only after every
    /// rectangle has been set.
    /// </summary>
    public override void Calculate()
    {
      base.CalculateSkinElementsInfo();
      base.CalculateTopElementRectangle();
      base.CalculateImageRectangle();
      MyCalculateCaptionRectangle();
      base.CalculateTextRectangle();
      this.CalculateButtons();
      PatchFormHeight();
    }

    protected void MyCalculateCaptionRectangle()
    {
      Rectangle result;
      Graphics g = Graphics.FromHwnd(Owner.Handle);
      var cache = new DevExpress.Utils.Drawing.GraphicsCache(g);
      try
      {

        if (Owner.AllowHtmlText)
        {
          result = MyCalculateHtmlCaptionRectangleCore(cache);
        }
        else
        {
          result = MyCalculateCaptionRectangleCore(cache);
        }

        // The custom caption rectangle goes back into the base state, where the stock caption
        // calculation would otherwise store it.
        this.SetField("captionRectangle", result);
      }
      finally
      {
        cache.Dispose();
        g.Dispose();
      }
    }

    /// <summary>
    /// Left edge of the caption: 8 pixels past the image; with no image the rectangle is
    /// Rectangle.Empty, so its Right is 0 and the indent is 8.
    /// </summary>
    private int RightTextIndent
    {
      get
      {
        return this.GetField<Rectangle>("imageRectangle").Right + MyTextIndent;
      }
    }


    protected int GetTopTextPosition()
    {
      int result = Owner.ClientRectangle.Y + topElementHeight + MyTopIndent;
      if (Owner.Buttons != null && Owner.ControlBoxPosition == AlertFormControlBoxPosition.Top)
      {
        Owner.Buttons.CallMethod<AlertButton>("GetFirstPredefinedButton");
      }
      return result;
    }

    /// <summary>
    /// Example: caption 20 + text 40 against image 48 gives 60; top position 26, button bar 0 and
    /// buttonsOffset.Y 4 add 26 + 8, and the -16 indent leaves 78.
    /// </summary>
    public override int RealFormHeight
    {
      get
      {
        int result;
        var captionRectangle = this.CaptionRectangle;
        result = Math.Max(captionRectangle.Height + base.TextRectangle.Height,
          base.ImageRectangle.Height) + GetTopTextPosition() + this.CallMethod<int>("GetButtonsBarHeight") + 2 * buttonsOffset.Y;

        result += MyBottomTextIndent;

        return result;
      }
    }

    /// <summary>
    /// Right limit is the client width minus 8, pulled left to the first predefined button when the
    /// control box sits on the right.
    /// </summary>
    private int GetRightTextPosition()
    {
      int result;
      result = Owner.ClientRectangle.Width - MyTextIndent;
      if (Owner.Buttons != null && Owner.ControlBoxPosition == AlertFormControlBoxPosition.Right)
      {
        var button = Owner.Buttons.CallMethod<AlertButton>("GetFirstPredefinedButton");
        if (button != null)
        {
          result = Math.Min(result, button.Bounds.Left);
        }
      }
      return result;
    }

    /// <summary>
    /// Example: client width 300 and image right 64 give a left edge of 72, a right limit of 292
    /// and a width of 220; a missing Info or blank caption keeps a zero-height rectangle.
    /// </summary>
    private Rectangle MyCalculateHtmlCaptionRectangleCore(GraphicsCache cache)
    {
      int topTextPosition = GetTopTextPosition();

      Rectangle result;
      result = this.CalcTextRectangle(
        this.RightTextIndent,
        topTextPosition, GetRightTextPosition() - RightTextIndent, 0);
      if (this.Info == null)
      {
        return result;
      }
      if (this.Info.Caption.Trim() != string.Empty)
      {
        base.CaptionInfo = StringPainter.Default.Calculate(cache.Graphics,
                  this.GetField<AppearanceObject>("appearanceCaption"),
                  this.Info.Caption, GetRightTextPosition() - RightTextIndent);
        result = this.CalcTextRectangle(this.RightTextIndent, topTextPosition, GetRightTextPosition() - RightTextIndent, Convert.ToInt32(base.CaptionInfo.Bounds.Height));
        // The HTML caption info is moved to the rectangle's corner so that it draws where the
        // layout put it.
        base.CaptionInfo.SetLocation(result.X, result.Y);
        return result;
      }
      return result;
    }

    protected override Rectangle CalcHtmlTextSize(Graphics g)
    {

      var result = base.CalcHtmlTextSize(g);

      return result;
      
    }

    protected override Rectangle CalcTextRectangle(int x, int y, int width, int height)
    {
      Rectangle result;
      result = base.CalcTextRectangle(x, y, width, height);

      return result;
    }
        
    private Rectangle MyCalculateCaptionRectangleCore(GraphicsCache cache)
    {
      int topTextPosition = GetTopTextPosition();
      Rectangle result;
      result = this.CalcTextRectangle(
        this.RightTextIndent,
        topTextPosition, GetRightTextPosition() - RightTextIndent, 0);
      if (this.Info == null)
      {
        return result;
      }
      // Emptiness is tested on the GetCaption result, while the measurement below uses
      // Info.Caption.
      if (
        this.Info.CallMethod<string>("GetCaption")
        .Trim() != string.Empty)
      {
        // The caption is measured at the same width as the rectangle it is drawn in.
        System.Drawing.SizeF size = this.GetField<AppearanceObject>("appearanceCaption").CalcTextSize(cache, this.Info.Caption,
                  GetRightTextPosition() - RightTextIndent);
        return this.CalcTextRectangle(
          this.RightTextIndent,
          topTextPosition, GetRightTextPosition() - RightTextIndent, Convert.ToInt32(size.Height));
      }
      return result;
    }


    /// <summary>
    /// Returns null when either the owner or its Info is missing, which sends
    /// CalculateImageRectangleCore to Rectangle.Empty.
    /// </summary>
    private Image Image
    {
      get
      {
        if (this.Owner == null || this.Owner.Info == null)
        {
          return null;
        }
        return this.Owner.Info.Image;
      }
    }

    /// <summary>
    /// The image top is the smaller of two values. Example: Y 0, height 100 and image height 32
    /// give 34; the indent 16 plus topElementOffset.Y 4 gives 20, so 20 is used.
    /// </summary>
    private int GetImageTop(Rectangle clientRect, Image img)
    {
      int imgTopPos = (clientRect.Y +
                        clientRect.Height - img.Height) / 2;
      int topPos = clientRect.Y + MyTopIndent
        + this.GetField<Point>("topElementOffset").Y;
      if (topPos > imgTopPos)
      {
        topPos = imgTopPos;
      }
      return topPos;
    }

    protected override Rectangle CalculateImageRectangleCore()
    {
      Rectangle result;
      Rectangle clientRect = Owner.ClientRectangle;
      if (Image != null)
      {
        // The image keeps its own size and sits 16 pixels in from the client's left edge.
        result = new Rectangle(clientRect.X + MyLeftIndent,
          GetImageTop(clientRect, Image), Image.Width, Image.Height);
      }
      else
      {
        result = Rectangle.Empty;
      }
      return result;
    }
  }
}
