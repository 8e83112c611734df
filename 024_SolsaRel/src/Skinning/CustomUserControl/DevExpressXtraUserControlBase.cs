using System.Windows.Forms;
using DevExpress.XtraEditors;
using SolsaRel.General.UIUpdating;

namespace SolsaRel.Skinning.CustomUserControl
{
    /// <summary>
    /// Skinned user control base whose derived controls refresh their state in DoUpdateUI.
    /// </summary>
    public class DevExpressXtraUserControlBase : XtraUserControl, IUpdateUI
    {
        public DevExpressXtraUserControlBase()
        {
            Font = SkinHelper.DialogNormalControlFont;
            ForeColor = SkinHelper.DialogElementTextColor;
        }

        public virtual void DoUpdateUI(UpdateUIInformation information)
        {
        }

        /// <summary>
        /// Runs DoUpdateUI on the control's thread.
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
