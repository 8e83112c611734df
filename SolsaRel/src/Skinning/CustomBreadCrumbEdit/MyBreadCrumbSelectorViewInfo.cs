/*
 * Lays out breadcrumb nodes for the custom selector and supplies MySkinBreadCrumbNodePainter as
 * the node painter. When the owning edit has no border, each node is made two pixels taller. The
 * caption, drop-down button and content-rect overrides return the base results unchanged, so those
 * parts of the layout are the base's.
 */
using System.Drawing;
using DevExpress.Skins;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.BreadCrumbEditSelector;
using DevExpress.XtraEditors.BreadCrumbEditSelector.ViewInfo;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Drawing;
using DevExpress.Utils.Drawing;

namespace SolsaRel.Skinning.CustomBreadCrumbEdit
{
    public class MyBreadCrumbSelectorViewInfo : BreadCrumbSelectorViewInfo
    {
        public MyBreadCrumbSelectorViewInfo(BreadCrumbSelector owner)
            : base(owner)
        {
        }

        protected override BaseBreadCrumbNodePainter CreateNodePainter()
        {
            return new MySkinBreadCrumbNodePainter();
        }

        protected override Rectangle CalcNodeCaptionBounds(BreadCrumbNode node, Rectangle nodeBounds, Size captionSize)
        {
            var bounds = base.CalcNodeCaptionBounds(node, nodeBounds, captionSize);
            return bounds;
        }

        protected override Rectangle CalcDropDownButtonBounds(BreadCrumbNode node, Rectangle nodeBounds)
        {
            var bounds = base.CalcDropDownButtonBounds(node, nodeBounds);
            return bounds;
        }

        protected override void CalcContentRect(Rectangle bounds)
        {
            base.CalcContentRect(bounds);
        }

        /// <summary>
        /// True only when the selector's owner is a MyBreadCrumbEdit whose BorderStyle is NoBorder.
        /// Any other owner type, or a null owner, counts as bordered.
        /// </summary>
        private bool hasNoBorder
        {
            get
            {
                var owner = OwnerControl.Owner as MyBreadCrumbEdit;
                return (owner != null) &&
                       (owner.BorderStyle == BorderStyles.NoBorder);
            }
        }

        protected override Rectangle CalcNodeBounds(BreadCrumbNode node, Rectangle ownerBounds, 
            Size captionSize, int offset)
        {
            var bounds = base.CalcNodeBounds(node, ownerBounds, captionSize, offset);
            // Only the height grows; the position and width stay as the base computed them. For
            // example, a 120x24 node becomes 120x26.
            if (hasNoBorder)
            {
                bounds = new Rectangle(bounds.Left, bounds.Top,
                    bounds.Width, bounds.Height + 2);
            }
            return bounds;
        }
    }
}
