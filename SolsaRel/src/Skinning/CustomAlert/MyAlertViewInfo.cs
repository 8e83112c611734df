/*
 * View info for alerts that places the image 15 pixels in from the client area's left edge, near
 * the top but no lower than vertical center. All other layout comes from AlertViewInfo.
 */
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraBars.Alerter;
using SolsaRel.General;

namespace SolsaRel.Skinning.CustomAlert
{
   public class MyAlertViewInfo : AlertViewInfo
   {
      public MyAlertViewInfo(AlertFormCore form)
         : base(form) {
      }

      Image Image
      {
         get
         {
            // A missing owner or info means no image, which makes the image rectangle empty.
            if (Owner == null || Owner.Info == null) return null;
            return Owner.Info.Image;
         }
      }

      /// <summary>
      /// The icon is placed 15 pixel below the top, but never lower than vertically centered.
      /// </summary>
      int GetImageTop(Rectangle clientRect, Image img)
      {
         // Example: client Y 0, height 60, image 32 gives (0 + 60 - 32) / 2 = 14.
         int centeredBySurface = (clientRect.Y + clientRect.Height - img.Height) / 2;
         // With a topElementOffset Y of 0, the candidate is 15, which exceeds 14, so the image top
         // becomes 14.
         int candidate = clientRect.Y + 15 + ReflectionHelpers.GetField<Point>(this, "topElementOffset").Y;
         if (candidate > centeredBySurface)
            candidate = centeredBySurface;
         return candidate;
      }

      protected override Rectangle CalculateImageRectangleCore()
      {
         Rectangle bounds = Owner.ClientRectangle;
         if (Image != null)
         {
            return new Rectangle(bounds.X + 15, GetImageTop(bounds, Image), Image.Width, Image.Height);
         }
         return Rectangle.Empty;
      }
   }
}
