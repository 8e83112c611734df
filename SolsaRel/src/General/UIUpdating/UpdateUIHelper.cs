using System.Windows.Forms;

namespace SolsaRel.General.UIUpdating
{
   public static class UpdateUIHelper
   {
      /// <summary>
      /// Runs the target's DoUpdateUI on the control's thread.
      /// </summary>
      public static void PerformUpdateUI(Control control, IUpdateUI target, object userState)
      {
         var information = new UpdateUIInformation(userState);
         if (control.InvokeRequired)
         {
            control.Invoke(new MethodInvoker(() => target.DoUpdateUI(information)));
         }
         else
         {
            target.DoUpdateUI(information);
         }
      }
   }
}
