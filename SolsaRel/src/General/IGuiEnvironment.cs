/*
 * Contract supplying an Icon for dialogs and a splash-hiding call.
 */
using System.Drawing;
namespace SolsaRel.General
{
   public interface IGuiEnvironment
   {
      Icon GetIconForDialogs();
      void HideSplash();
   }
}
