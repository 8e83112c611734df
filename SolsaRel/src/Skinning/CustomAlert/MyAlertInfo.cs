/*
 * AlertInfo subclass whose constructors pass each argument combination straight to the matching
 * base constructor. It adds no state of its own, so it can stand wherever an AlertInfo is
 * expected.
 */
using System.Drawing;
using DevExpress.XtraBars.Alerter;

namespace SolsaRel.Skinning.CustomAlert {
   public class MyAlertInfo : AlertInfo {
      public MyAlertInfo(string caption, string text)
         : base(caption, text) {
      }

      public MyAlertInfo(string caption, string text, string hotTrackedText)
         : base(caption, text, hotTrackedText) {
      }

      public MyAlertInfo(string caption, string text, Image image)
         : base(caption, text, image) {
      }

      public MyAlertInfo(string caption, string text, string hotTrackedText, Image image)
         : base(caption, text, hotTrackedText, image) {
      }

      /// <summary>
      /// The tag object goes to the base unchanged, alongside caption, text, hot-tracked text and
      /// image.
      /// </summary>
      public MyAlertInfo(string caption, string text, string hotTrackedText, Image image, object tag)
         : base(caption, text, hotTrackedText, image, tag) {
      }
   }
}
