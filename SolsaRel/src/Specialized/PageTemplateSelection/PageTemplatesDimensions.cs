/*
 * A bag of look and layout settings for the page template selector: colors, font, pixel sizes and
 * a skin element name. The control reads a shared instance from
 * SkinHelper.PageTemplatesDimensions. GlobalHeight fixes the control height, and SelectedHeight
 * sets the button height, centered within it. GlobalPaddingX is the left inset of the first
 * button, and ItemDistanceX is the gap between buttons. SkinElementName picks the skin element
 * that the button view info draws with.
 */
using System;
using System.Drawing;

namespace SolsaRel.Specialized.PageTemplateSelection
{
    public class PageTemplatesDimensions
    {
        public Color BackColor
        {
            get;
            set;
        }

        public Color SelectedBackColor
        {
            get;
            set;
        }

        public Color SeparatorColor
        {
            get;
            set;
        }

        public Color SelectedNormalTextColor
        {
            get;
            set;
        }

        public Color SelectedHoverTextColor
        {
            get;
            set;
        }

        public Color UnselectedNormalTextColor
        {
            get;
            set;
        }

        public Color UnselectedHoverTextColor
        {
            get;
            set;
        }

        public Font Font
        {
            get;
            set;
        }

        public Int32 GlobalHeight
        {
            get;
            set;
        }

        public Int32 GlobalPaddingX
        {
            get;
            set;
        }

        public Int32 SelectedHeight
        {
            get;
            set;
        }

        public Int32 SelectedPaddingX
        {
            get;
            set;
        }

        public Int32 SelectedWidth
        {
            get;
            set;
        }

        public Int32 ItemDistanceX
        {
            get;
            set;
        }

        public string SkinElementName
        {
            get;
            set;
        }

        /// <summary>
        /// Copied onto each button's InternalCaptionOffset when the button is created.
        /// InternalImageOffset is handled the same way.
        /// </summary>
        public Point InternalCaptionOffset
        {
            get;
            set;
        }

        public Point InternalImageOffset
        {
            get;
            set;
        }
    }
}
