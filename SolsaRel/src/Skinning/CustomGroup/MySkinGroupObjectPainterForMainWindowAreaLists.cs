/*
 * Gives group panels a second set of skin elements: both the caption elements and the default
 * caption appearance use elements whose names are the stock names with the
 * "RalvenorMainWindowAreaList" prefix. Outside design mode, the border is drawn by
 * MySkinGroupBorderPainterForMainWindowAreaLists, which uses the same prefix. The designer keeps
 * the stock border painter.
 */
using DevExpress.Utils.Drawing;
using DevExpress.Utils;
using DevExpress.Skins;

namespace SolsaRel.Skinning.CustomGroup
                    {
    public class MySkinGroupObjectPainterForMainWindowAreaLists : SkinGroupObjectPainter
        {
        public MySkinGroupObjectPainterForMainWindowAreaLists(IPanelControlOwner owner, ISkinProvider provider, string groupPanelSkinElementName)
            : base(owner, provider, groupPanelSkinElementName)
            {
            }
        public MySkinGroupObjectPainterForMainWindowAreaLists(IPanelControlOwner owner, ISkinProvider provider)
            : base(owner, provider)
            {
            }

        public override AppearanceDefault DefaultAppearanceCaption
            {
            get
                {
                // The prefix is added to the top-caption element name, and that element's
                // appearance is applied to a fresh AppearanceDefault.
                SkinElement el = GetSkin()["RalvenorMainWindowAreaList" + CommonSkins.SkinGroupPanelCaptionTop];
                return el.Apply(new AppearanceDefault());
                }
            }

        protected override SkinElement GetPanelCaptionSkinElement(GroupObjectInfoArgs info)
            {
            SkinElement el = base.GetPanelCaptionSkinElement(info);

            return CommonSkins.GetSkin(Provider)["RalvenorMainWindowAreaList" + el.ElementName];
            }

        protected override ObjectPainter GetBorderPainter(ObjectInfoArgs e)
            {
            if (DesignModeHelper.IsDesignMode)
                {
                return base.GetBorderPainter(e);
                }
            else
                {
                // Each call returns a new border painter bound to this painter and its Provider.
                return new MySkinGroupBorderPainterForMainWindowAreaLists(this, Provider);
                }
            }
        }
    }
