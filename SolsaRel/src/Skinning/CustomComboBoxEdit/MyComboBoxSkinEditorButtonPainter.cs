/*
 * Paints the custom combo box editor's buttons under the active skin, changing three things from
 * the stock skin button painter. The glyph color switches between two shared colors depending on
 * the hot state. A glyph-kind button with glyph skinning on has its image tinted with the base
 * painter's foreground color. Outside design mode, the skin element is swapped for one whose name
 * carries a fixed prefix, and everything else is left to the base painter.
 */
using System.Windows.Forms;
using System.Drawing;


using DevExpress.Data.Filtering;

using DevExpress.Data.Access;

using Padding = System.Windows.Forms.Padding;

using ObjectState = DevExpress.Utils.Drawing.ObjectState;

using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Popup;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.ViewInfo;
using DevExpress.XtraEditors.Drawing;
using DevExpress.Utils.Drawing;
using DevExpress.Skins;
using System.Drawing.Imaging;
using SolsaRel.General;
using SolsaRel.Skinning.CustomButtonEdit;
using SolsaRel.Skinning;

namespace SolsaRel.Skinning.CustomComboBoxEdit
{
    public class MyComboBoxSkinEditorButtonPainter : SkinEditorButtonPainter
    {
        public MyComboBoxSkinEditorButtonPainter(ISkinProvider provider)
            : base(provider)
        {
        }

        /// <summary>
        /// Any state with the Hot flag set gets the hot color, whatever other flags are set; every
        /// other state, including pressed without hot, gets the normal color.
        /// </summary>
        protected override Color GetForeColor(EditorButtonObjectInfoArgs e)
        {
            if (!e.State.HasFlag(ObjectState.Hot))
            {
                return SkinHelper.NormalImageColor;
            }
            else
            {
                return SkinHelper.HotImageColor;
            }
        }

        /// <summary>
        /// Only glyph-kind buttons take the custom path. A glyph button whose image does not exist
        /// reaches neither branch, so nothing is drawn for it.
        /// </summary>
        protected override void DrawKindImage(EditorButtonObjectInfoArgs e, Rectangle rect)
        {
            if (e.Button.Kind == DevExpress.XtraEditors.Controls.ButtonPredefines.Glyph)
            {
                if (e.IsImageExists)
                {
                    if (e.GetAllowGlyphSkinning())
                    {
                        // The source rectangle covers the whole image at its reported size, and
                        // the image is scaled into rect; a 16×16 image gives (0,0,16,16).
                        Rectangle sourceRectangle = new Rectangle(System.Drawing.Point.Empty, e.ImageSize);

                        // The base method is called directly, so the tint comes from the base
                        // painter and not from the hot/normal colors returned by the override
                        // above.
                        Color fontColor = base.GetForeColor(e);
                        ImageAttributes imageAttributes = ImageColorizer.GetColoredAttributes(fontColor);

                        if (e.Button.Image != null)
                        {
                            // The bitmap drawn is read by reflection from the button's ActualImage
                            // property rather than taken from Image itself.
                            Image image = ReflectionHelpers.GetProperty<Image>(e.Button, "ActualImage");
                            e.Cache.Paint.DrawImage(e.Graphics, image, rect, sourceRectangle, imageAttributes);
                        }
                        else
                        {
                            base.DrawKindImage(e, rect);
                        }
                    }
                    else
                    {
                        base.DrawKindImage(e, rect);
                    }
                }
            }
            else
            {
                base.DrawKindImage(e, rect);
            }
        }

        /// <summary>
        /// Outside design mode, the base element is fetched only for its name. The element with the
        /// prefixed name is then looked up in the provider's editor skin; an element named Button
        /// becomes the prefix followed by Button.
        /// </summary>
        protected override SkinElement GetSkinElement(EditorButtonObjectInfoArgs e, ButtonPredefines kind)
        {
            if (DesignModeHelper.IsDesignMode)
            {
                return base.GetSkinElement(e, kind);
            }
            else
            {
                SkinElement skinElement = base.GetSkinElement(e, kind);
                string nameNew = "ZetaEditors" + skinElement.ElementName;
                return EditorsSkins.GetSkin(this.Provider)[nameNew];
            }
        }
    }
}
