/*
 * Painter subclass in which every override only calls its base method with the same arguments, so
 * drawing matches BreadCrumbEditPainter exactly. Each override still gives a single place to
 * change one step, such as button, text, rectangle, adornment or glyph drawing, without touching
 * the others.
 */
using System.Drawing;
using DevExpress.Utils;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.ViewInfo;

namespace SolsaRel.Skinning.CustomBreadCrumbEdit
{
   public class MyBreadCrumbEditPainter : BreadCrumbEditPainter
   {
      /// <summary>
      /// The view info and button arguments go on unchanged; no button appearance is altered here.
      /// </summary>
      protected override void DrawButton(ButtonEditViewInfo viewInfo, EditorButtonObjectInfoArgs info)
      {
         base.DrawButton(viewInfo, info);
      }

      public override void Draw(ControlGraphicsInfoArgs info)
      {
         base.Draw(info);
      }

      protected override void DrawContent(ControlGraphicsInfoArgs info)
      {
         base.DrawContent(info);
      }

      protected override void DrawRectangle(ControlGraphicsInfoArgs info, Brush brush, Rectangle bounds, int thin)
      {
         base.DrawRectangle(info, brush, bounds, thin);
      }

      protected override void DrawText(ControlGraphicsInfoArgs info)
      {
         base.DrawText(info);
      }

      protected override void DrawAdornments(ControlGraphicsInfoArgs info)
      {
         base.DrawAdornments(info);
      }

      protected override void DrawButtons(ControlGraphicsInfoArgs info)
      {
         base.DrawButtons(info);
      }

      /// <summary>
      /// The button collection and the drawNormalDisabled flag are forwarded as received.
      /// </summary>
      protected override void DrawButtons(ControlGraphicsInfoArgs info, EditorButtonObjectCollection collection, bool drawNormalDisabled)
      {
         base.DrawButtons(info, collection, drawNormalDisabled);
      }

      /// <summary>
      /// Text is drawn with the caller's bounds and appearance, unmodified.
      /// </summary>
      protected override void DrawString(ControlGraphicsInfoArgs info, Rectangle bounds, string text, AppearanceObject appearance)
      {
         base.DrawString(info, bounds, text, appearance);
      }

      protected override void DrawGlyph(ControlGraphicsInfoArgs info)
      {
         base.DrawGlyph(info);
      }
   }
}
