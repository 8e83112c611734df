using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace SolsaRel.Skinning.CustomHyperLinkEdit
{
    /// <summary>
    /// Borderless link that, with AllowAutoWidth, sizes its width to its text (plus GetAddToWidth).
    /// </summary>
    public class AutoWidthHyperLinkEdit : HyperLinkEdit
    {
        private bool _allowAutoWidth;

        static AutoWidthHyperLinkEdit()
        {
            RepositoryItemAutoWidthHyperLinkEdit.Register();
        }

        public AutoWidthHyperLinkEdit()
        {
            BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
        }

        [DefaultValue(false)]
        public bool AllowAutoWidth
        {
            get { return _allowAutoWidth; }
            set
            {
                _allowAutoWidth = value;
                adjustWidth();
            }
        }

        public override string EditorTypeName
        {
            get { return RepositoryItemAutoWidthHyperLinkEdit.EditorName; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public new RepositoryItemAutoWidthHyperLinkEdit Properties
        {
            get { return base.Properties as RepositoryItemAutoWidthHyperLinkEdit; }
        }

        /// <summary>
        /// The height that shows one line of text in the current font.
        /// </summary>
        public int CalcMinHeight()
        {
            return TextRenderer.MeasureText("Wg", currentFont()).Height + 4;
        }

        /// <summary>
        /// Pixels added to the measured text width; derived links add room for their image.
        /// </summary>
        protected virtual int GetAddToWidth(int currentWidth)
        {
            var image = Properties.Image;
            return 4 + (image == null ? 0 : image.Width + 4);
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            adjustWidth();
        }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            adjustWidth();
        }

        private Font currentFont()
        {
            return Properties.Appearance.Options.UseFont ? Properties.Appearance.Font : Font;
        }

        private void adjustWidth()
        {
            if (!_allowAutoWidth) return;

            int textWidth = TextRenderer.MeasureText(Text ?? string.Empty, currentFont()).Width;
            Width = textWidth + GetAddToWidth(textWidth);
        }
    }
}
