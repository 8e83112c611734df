using System.Windows.Forms;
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

        /// <summary>
        /// Runs DoUpdateUI on the form's thread.
        /// </summary>
        public virtual void PerformUpdateUI(object userState = null)
        {
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(() => DoUpdateUI(new UpdateUIInformation(userState))));
            }
            else
            {
                DoUpdateUI(new UpdateUIInformation(userState));
            }
        }
    }
}
