using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.ViewInfo;

namespace SolsaRel.Specialized.TextTabs.Button
{
    /// <summary>
    /// One tab of a TextTabsBaseControl: a check button showing the element's text, as wide as the
    /// text plus the owner's padding (or the owner's fixed width), painted from the owner's
    /// Dimensions.
    /// </summary>
    public class TextTabButton : CheckButton
    {
        public TextTabButton(TextTabElement element, TextTabsBaseControl owner)
        {
            Owner = owner;
            Element = element;
            AllowGlyphSkinning = DefaultBoolean.False;
            ShowFocusRectangle = DefaultBoolean.False;
            Appearance.Font = owner.Dimensions.Font;
            Text = element.Text;
            Width = owner.Dimensions.SelectedWidth > 0
                ? owner.Dimensions.SelectedWidth
                : GetPreferredSize(System.Drawing.Size.Empty).Width - 20 + 2 * owner.Dimensions.SelectedPaddingX;
        }

        public TextTabsBaseControl Owner { get; private set; }
        public TextTabElement Element { get; private set; }

        protected override BaseStyleControlViewInfo CreateViewInfo()
        {
            return new TextTabButtonViewInfo(this);
        }

        private sealed class TextTabButtonViewInfo : CheckButtonViewInfo
        {
            private readonly TextTabButton _owner;

            public TextTabButtonViewInfo(TextTabButton owner) : base(owner)
            {
                _owner = owner;
            }

            protected override EditorButtonPainter GetButtonPainter()
            {
                return new TextTabButtonSkinEditorPainter(null, _owner);
            }
        }
    }
}
