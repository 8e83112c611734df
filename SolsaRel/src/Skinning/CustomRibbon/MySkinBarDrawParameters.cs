/*
 * Skin bar draw parameters that only pass the paint style to SkinBarDrawParameters.
 */
using DevExpress.XtraBars.Styles;
using DevExpress.XtraBars.ViewInfo;

namespace SolsaRel.Skinning.CustomRibbon
{
    public class MySkinBarDrawParameters : SkinBarDrawParameters
    {
        public MySkinBarDrawParameters(BarManagerPaintStyle paintStyle) : base(paintStyle)
        {
        }
    }
}
