using SolsaRel.General.UIUpdating;

namespace SolsaRel.Skinning.CustomForm
{
    /// <summary>
    /// Skinned dialog base whose derived forms refresh their controls' state in DoUpdateUI.
    /// </summary>
    public class DevExpressXtraFormBase : MyXtraForm, IUpdateUI
    {
        public virtual void DoUpdateUI(UpdateUIInformation information)
        {
        }

        public virtual void PerformUpdateUI(object userState = null)
        {
            UpdateUIHelper.PerformUpdateUI(this, this, userState);
        }
    }
}
