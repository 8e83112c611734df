/*
 * Selection info that reports animation as unavailable. MyBarManager creates it in place of the
 * base class outside design mode.
 */
#region

using DevExpress.XtraBars;
using DevExpress.XtraBars.ViewInfo;

#endregion

namespace SolsaRel.Skinning.CustomBar
{
    public class MyBarSelectionInfo : BarSelectionInfo
    {
        protected internal MyBarSelectionInfo(BarManager barManager) : base(barManager)
        {
        }

        protected override bool CanAnimate
        {
            get { return false; }
        }
    }
}
