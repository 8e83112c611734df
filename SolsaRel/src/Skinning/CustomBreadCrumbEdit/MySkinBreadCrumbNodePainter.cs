/*
 * Colours breadcrumb node text and drop-down arrows by interaction state. It also fixes the text
 * indent at 8 and the drop-down button width at 28. Text colour comes from a switch over exact
 * ObjectState values, while arrow colour checks only the Hot flag. The arrow's skin info gets
 * colourised image attributes before it is drawn, and the remaining layout and draw overrides hand
 * straight to the base painter.
 */
using System;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Drawing;
using System.Drawing;
using DevExpress.Skins;

namespace SolsaRel.Skinning.CustomBreadCrumbEdit
{
    public class MySkinBreadCrumbNodePainter : SkinBreadCrumbNodePainter
    {
        /// <summary>
        /// arg is not consulted; the colour depends on the state alone.
        /// </summary>
        public override Color GetNodeForeColor(BreadCrumbNodeObjectInfoArgs arg, ObjectState state)
        {
            return coreGetColor(state);
        }

        /// <summary>
        /// Pressed and Selected share one colour, and Hot combined with either of them gives
        /// HoverSelected. A combination such as Hot | Disabled matches no case.
        /// </summary>
        private static Color coreGetColor(ObjectState state)
        {
            Color color;

            switch (state)
            {
                case ObjectState.Normal:
                    color = SkinHelper.BreadCrumbNodeButtonForegroundColors.Normal;
                    break;
                case ObjectState.Hot:
                    color = SkinHelper.BreadCrumbNodeButtonForegroundColors.Hover;
                    break;
                case ObjectState.Pressed:
                    color = SkinHelper.BreadCrumbNodeButtonForegroundColors.Selected;
                    break;
                case ObjectState.Disabled:
                    color = SkinHelper.BreadCrumbNodeButtonForegroundColors.Disabled;
                    break;
                case ObjectState.Selected:
                    color = SkinHelper.BreadCrumbNodeButtonForegroundColors.Selected;
                    break;
                // These combined values need their own case because the switch compares for equality.
                case ObjectState.Hot | ObjectState.Pressed:
                case ObjectState.Hot | ObjectState.Selected:
                    color = SkinHelper.BreadCrumbNodeButtonForegroundColors.HoverSelected;
                    break;
                default:
                    // Any state not handled above fails here while painting.
                    throw new ArgumentOutOfRangeException();
            }
            return color;
        }

        /// <summary>
        /// Unlike coreGetColor this tests a flag rather than exact values, so Hot | Pressed and Hot
        /// | Selected still give the hot colour, and no state throws.
        /// </summary>
        private static Color coreGetImageColor(ObjectState state)
        {
            if (!state.HasFlag(ObjectState.Hot))
                return SkinHelper.NormalBreadCrumbImageColor;

            return SkinHelper.HotImageColor;
        }

        /// <summary>
        /// The indent and the drop-down width are fixed numbers that depend on neither arg nor the
        /// skin.
        /// </summary>
        public override int GetHorzTextIndent(BreadCrumbNodeObjectInfoArgs arg)
        {
            return 8;
        }

        public override int GetDropDownButtonWidth(BreadCrumbNodeObjectInfoArgs arg)
        {
            return 28;
        }


        /// <summary>
        /// These six overrides return the base result unchanged, so node sizing and the drawing of
        /// background and caption stay the base painter's.
        /// </summary>
        public override Rectangle CalcBoundsByClientRectangle(ObjectInfoArgs e, Rectangle client)
        {
            return base.CalcBoundsByClientRectangle(e, client);
        }

        public override Rectangle CalcObjectBounds(ObjectInfoArgs e)
        {
            return base.CalcObjectBounds(e);
        }

        public override Rectangle GetObjectClientRectangle(ObjectInfoArgs e)
        {
            return base.GetObjectClientRectangle(e);
        }

        public override Rectangle CalcObjectMinBounds(ObjectInfoArgs e)
        {
            return base.CalcObjectMinBounds(e);
        }

        public override void DrawCaptionCore(BreadCrumbNodeObjectInfoArgs arg)
        {
            base.DrawCaptionCore(arg);
        }

        public override void DrawBackground(BreadCrumbNodeObjectInfoArgs arg)
        {
            base.DrawBackground(arg);
        }

        /// <summary>
        /// Starts from the base arrow info and replaces only its Attributes, tinting the arrow
        /// image with the state's colour. For example, Hot | Pressed tints it with HotImageColor.
        /// </summary>
        protected override SkinElementInfo GetDropDownButtonArrowInfo(BreadCrumbNodeObjectInfoArgs arg)
        {
            var info = base.GetDropDownButtonArrowInfo(arg);
            var imageColor = coreGetImageColor(arg.State);
            info.Attributes = ImageColorizer.GetColoredAttributes(imageColor);
            return info;
        }
    }
}
