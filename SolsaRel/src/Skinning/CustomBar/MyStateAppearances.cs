/*
 * Applies the skin's checked text color to bar links. Any state including the Checked flag gets a
 * cloned base appearance with its fore color replaced; other states get the base appearance
 * unchanged.
 */
#region

using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraBars.ViewInfo;

#endregion

namespace SolsaRel.Skinning.CustomBar
{
    public class MyStateAppearances : StateAppearances
    {
        public MyStateAppearances(IAppearanceOwner owner) : base(owner)
        {
        }

        public override AppearanceObject GetAppearance(BarLinkState state)
        {
            var obj = base.GetAppearance(state);
            if (state.HasFlag(BarLinkState.Checked))
            {
                // The clone keeps the base appearance object untouched for the unchecked states.
                var newObj = (AppearanceObject) obj.Clone();
                newObj.ForeColor = SkinHelper.BarContentCheckedTextColor;
                newObj.Options.UseForeColor = true;
                return newObj;
            }
            return obj;
        }
    }
}
