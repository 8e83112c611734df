/*
 * Contract with two update calls: one taking UpdateUIInformation, one taking optional state.
 */
namespace SolsaRel.General.UIUpdating
{
   public interface IUpdateUI
   {
      void DoUpdateUI(UpdateUIInformation information);
      void PerformUpdateUI(object userState = null);
   }
}
