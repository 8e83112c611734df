/*
 * Uses a LinkLabel as a transparent, non-clickable label. Every link colour except the disabled
 * one equals the text colour. Links are never underlined, the cursor is the arrow, and the link
 * area is empty. doSet applies all of these in the constructor, and again before and after base
 * creation. The BackColor and ForeColor overrides ignore assigned values and report the fixed
 * colours.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace SolsaRel.Skinning.CustomLabelEdit
{
    public class MyTransparentLabelControl : LinkLabel
    
    {
        #region "ctor"

        public MyTransparentLabelControl()
        {
            doSet();
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        public override Color BackColor
        {
            get { return Color.Transparent; }
            set { base.BackColor = Color.Transparent; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        public override Color ForeColor
        {
            get { return SkinHelper.DialogElementTextColor; }
            set { base.ForeColor = SkinHelper.DialogElementTextColor; }
        }

        /// <summary>
        /// Writes through base and the link colour properties so the fixed values bypass the
        /// overridden setters.
        /// </summary>
        private void doSet()
        {
            base.ForeColor = SkinHelper.DialogElementTextColor;
            base.BackColor = Color.Transparent;
            this.LinkColor = SkinHelper.DialogElementTextColor;
            this.DisabledLinkColor = SkinHelper.DisabledTextColor;
            this.ActiveLinkColor = SkinHelper.DialogElementTextColor;
            this.VisitedLinkColor = SkinHelper.DialogElementTextColor;
            base.Cursor = Cursors.Arrow;
            base.LinkBehavior = LinkBehavior.NeverUnderline;
            // A LinkArea of start 0 and length 0 covers no characters, so no part of the text
            // behaves as a link.
            base.LinkArea = new LinkArea(0, 0);
        }

        #endregion

        /// <summary>
        /// doSet runs on both sides of base creation, so values set during base creation are
        /// overwritten by the skin values.
        /// </summary>
        protected override void OnCreateControl()
        {
            doSet();

            base.OnCreateControl();


            doSet();
        }
    }
}
