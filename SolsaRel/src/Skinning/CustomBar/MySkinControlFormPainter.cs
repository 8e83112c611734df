/*
 * Draws the border of skinned popup forms. Two kinds of form get the skin element
 * "ZetaPopupControlContainer" joined with the popup menu element name, stretched over the whole
 * window rectangle: forms that host a PopupContainerBarControl, and popup container forms whose
 * first child's first child is a MyPopupControlContainer. All other forms keep the base border.
 */
using System.Windows.Forms;
using DevExpress.Skins;
using DevExpress.Utils.Drawing;
using DevExpress.XtraBars.Controls;
using DevExpress.XtraBars.Painters;
using DevExpress.XtraBars.Styles;
using DevExpress.XtraBars.ViewInfo;
using SolsaRel.Skinning.CustomPopupContainer;

namespace SolsaRel.Skinning.CustomBar
{
    public class MySkinControlFormPainter : SkinControlFormPainter
    {
        public MySkinControlFormPainter(BarManagerPaintStyle paintStyle) : base(paintStyle)
        {
        }

        protected override void DrawRealBorder(GraphicsInfoArgs e, ControlFormViewInfo vi)
        {
            if (vi.ControlForm.ContainedControl is PopupContainerBarControl)
            {
                // The element name is the popup menu skin element name with this prefix in front.
                SkinElementInfo info = new SkinElementInfo(Skin["ZetaPopupControlContainer" + BarSkins.SkinPopupMenu], vi.WindowRect);
                ObjectPainter.DrawObject(e.Cache, SkinElementPainter.Default, info);
                return;
            }
            // A null result means the form is not one of this program's popup containers, so the
            // default border is drawn.
            MyPopupControlContainer myPopupControlContainer = getMyPopupControlContainer(vi);
            if (myPopupControlContainer == null)
            {
                base.DrawRealBorder(e, vi);
                return;
            }

            SkinElementInfo containerInfo = new SkinElementInfo(Skin["ZetaPopupControlContainer" + BarSkins.SkinPopupMenu], vi.WindowRect);
            ObjectPainter.DrawObject(e.Cache, SkinElementPainter.Default, containerInfo);
        }

        /// <summary>
        /// Follows the PopupContainerForm to its first child and then to that child's first child.
        /// It returns null if the view info, source object or form is missing, if either control
        /// list is empty, or if the last control is not a MyPopupControlContainer.
        /// </summary>
        private static MyPopupControlContainer getMyPopupControlContainer(CustomViewInfo vi)
        {
            if (vi == null || vi.SourceObject == null)
            {
                return null;
            }

            var pcf = vi.SourceObject as DevExpress.XtraBars.Forms.PopupContainerForm;
            if (pcf == null || pcf.Controls.Count <= 0)
            {
                return null;
            }
            Control child = pcf.Controls[0];
            if (child == null || child.Controls.Count <= 0)
            {
                return null;
            }
            return child.Controls[0] as MyPopupControlContainer;
        }
    }
}
