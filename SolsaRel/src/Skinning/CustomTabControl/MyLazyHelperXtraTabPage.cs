/*
 * A tab page pinned to the dialog background colour read from SkinHelper at construction.
 * BackColor ignores assigned values and is hidden from the designer, and the page client colour is
 * applied again after the control is created.
 */
using System.ComponentModel;
using System.Drawing;
using DevExpress.Skins;
using DevExpress.XtraTab;
namespace SolsaRel.Skinning.CustomTabControl
{
    public class MyLazyHelperXtraTabPage : XtraTabPage
    {
        /// <summary>
        /// Read once in the constructor and returned by BackColor from then on.
        /// </summary>
        private Color _bgColor;

        public MyLazyHelperXtraTabPage()
        {
            _bgColor = SkinHelper.DialogBackgroundColor;
            BackColor = _bgColor;
            Appearance.PageClient.BackColor = _bgColor;
            Appearance.PageClient.Options.UseBackColor = true;
        }


        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        public override Color BackColor
        {
            get
            {
                return _bgColor;
            }
            // The assigned value is discarded and the base is reset to the stored colour, so
            // setting Color.Red leaves the page at the dialog colour.
            set
            {
                base.BackColor = _bgColor;
            }
        }


        /// <summary>
        /// Reapplies the page client colour after creation; UseBackColor must be true for the
        /// appearance colour to take effect.
        /// </summary>
        protected override void OnCreateControl()
        {
            base.OnCreateControl();

            Appearance.PageClient.BackColor = _bgColor;
            Appearance.PageClient.Options.UseBackColor = true;
        }
    }
}
