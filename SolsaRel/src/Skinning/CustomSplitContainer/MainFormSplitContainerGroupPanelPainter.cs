/*
 * A skinned group-panel painter for the main window's split container. Outside the designer it
 * replaces the border painter with a MyMainFormSplitSkinGroupEmptyBorderPainter built from the
 * same skin provider and element name.
 */
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors;
namespace SolsaRel.Skinning.CustomSplitContainer
{
    public class MainFormSplitContainerGroupPanelPainter : SkinGroupObjectPainter
    {
        public MainFormSplitContainerGroupPanelPainter(IPanelControlOwner owner, DevExpress.Skins.ISkinProvider provider, string groupPanelSkinElementName)
            : base(owner, provider, groupPanelSkinElementName)
        {
        }

        protected override ObjectPainter GetBorderPainter(ObjectInfoArgs e)
        {
            // In design mode the base border painter is kept.
            if (DesignModeHelper.IsDesignMode)
            {
                return base.GetBorderPainter(e);
            }

            return new MyMainFormSplitSkinGroupEmptyBorderPainter(this.Provider, this.GroupPanelSkinElementName);
        }
    }
}
