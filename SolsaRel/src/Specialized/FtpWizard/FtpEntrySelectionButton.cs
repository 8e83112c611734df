/*
 * A flexible skin button drawn with its own skin element that switches its text between the normal
 * and hover colors from SkinHelper.
 */
#region

using DevExpress.Utils.Drawing;
using SolsaRel.Skinning;
using SolsaRel.Skinning.CustomButton.Flexible;
using Color = System.Drawing.Color;

#endregion

namespace SolsaRel.Specialized.FtpWizard {
    public class FtpEntrySelectionButton : MyFlexibleColorAndSkinButton {
        protected internal override string GetSkinElementName() {
            return "ButtonRalvenorFtpEntry";
        }

        protected internal override Color GetForeColor(ObjectState state) {
            // Every state without the Hot flag, including pressed or disabled, uses the normal
            // color.
            if(!state.HasFlag(ObjectState.Hot)) return SkinHelper.FtpInfoButtonNormalTextColor;
            return SkinHelper.FtpInfoButtonHoverTextColor;
        }
    }
}
