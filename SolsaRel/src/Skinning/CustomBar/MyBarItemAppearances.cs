/*
 * Gives checked bar items the skin's checked text color. Any state that includes the Checked flag
 * gets a clone of the base appearance with its fore color replaced and forced on; every other
 * state gets the base appearance unchanged.
 */
#region

using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraBars.ViewInfo;

#endregion

namespace SolsaRel.Skinning.CustomBar
{
    public class MyBarItemAppearances : BarItemAppearances
    {
        public MyBarItemAppearances(IAppearanceOwner owner) : base(owner)
        {
        }

        public override AppearanceObject GetAppearance(BarLinkState state)
        {
            var obj = base.GetAppearance(state);
            if (state.HasFlag(BarLinkState.Checked))
            {
                // Cloning leaves the base appearance object unmodified, so unchecked states keep
                // their own colors.
                var newObj = (AppearanceObject) obj.Clone();
                newObj.ForeColor = SkinHelper.BarContentCheckedTextColor;
                newObj.Options.UseForeColor = true;
                return newObj;
            }
            return obj;
        }
    }
}
