namespace SolsaRel.General.UIUpdating
{
   /// <summary>
   /// What a PerformUpdateUI call hands to DoUpdateUI.
   /// </summary>
   public class UpdateUIInformation
   {
      public UpdateUIInformation(object userState)
      {
         UserState = userState;
      }

      public object UserState { get; private set; }
   }
}
