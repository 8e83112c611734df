using DevExpress.Utils.Drawing;
using DevExpress.Skins;

namespace SolsaRel.Skinning.CustomGroup
                    {
    public class MySkinGroupBorderPainterForMainWindowAreaLists : SkinGroupBorderPainter
        {
        public MySkinGroupBorderPainterForMainWindowAreaLists(SkinGroupObjectPainter groupPainter, ISkinProvider provider)
            : base(groupPainter, provider)
            {
            }

        /// <summary>
        /// Swaps the stock panel element for the element of the same name with the
        /// "RalvenorMainWindowAreaList" prefix in the common skin.
        /// </summary>
        protected override SkinElement GetPanelSkinElement(GroupObjectInfoArgs info)
            {
            SkinElement el = base.GetPanelSkinElement(info);

            return CommonSkins.GetSkin(Provider)["RalvenorMainWindowAreaList" + el.ElementName];
            }
        }
    }
