using System.Collections.Generic;
using System.Drawing;
using SolsaRel.SkinningConfiguration;
using SolsaRel.Specialized.NewArticle.SelectGallery;
using SolsaRel.Specialized.PageTemplateSelection;

namespace SolsaRel.Skinning
{
    /// <summary>
    /// The colours, fonts and dimension sets of the program's skin, read by every skinned control.
    /// Dialog colours and fonts come from the ProducerSkinManager's current skin.
    /// </summary>
    public static partial class SkinHelper
    {
        private static readonly Dictionary<Color, Brush> _brushes = new Dictionary<Color, Brush>();
        private static readonly Dictionary<Color, Pen> _pens = new Dictionary<Color, Pen>();

        /// <summary>
        /// Skin start-up, called once by the program before its first window: from now on this
        /// thread is no longer in design mode, so the controls build their skinned view infos and
        /// painters.
        /// </summary>
        public static void InitializeAll()
        {
            DesignModeHelper.TurnOffDesignMode();
        }

        /// <summary>
        /// A shared brush of the given colour, used as is; callers must not dispose it.
        /// </summary>
        public static Brush GetUntranslatedBrush(Color color)
        {
            lock (_brushes)
            {
                Brush brush;
                if (!_brushes.TryGetValue(color, out brush))
                {
                    _brushes[color] = brush = new SolidBrush(color);
                }
                return brush;
            }
        }

        /// <summary>
        /// A shared one-pixel pen of the given colour, used as is; callers must not dispose it.
        /// </summary>
        public static Pen GetUntranslatedPen(Color color)
        {
            lock (_pens)
            {
                Pen pen;
                if (!_pens.TryGetValue(color, out pen))
                {
                    _pens[color] = pen = new Pen(color);
                }
                return pen;
            }
        }

        private static DialogElementAppearanceInfos Dialog => ProducerSkinManager.Instance.CurrentSkin.DialogElementAppearanceInfos;
        private static ProducerSkinCommon Common => ProducerSkinManager.Instance.Common;

        // Fonts.
        public static Font DialogNormalControlFont => Common.DialogNormalControlFont;
        public static Font DialogNormalControlBoldFont => Common.DialogNormalControlBoldFont;
        public static Font DialogSmallControlFont => Common.DialogSmallControlFont;
        public static Font DialogSmallControlBoldFont => Common.DialogSmallControlBoldFont;
        public static Font DialogLargeControlFont => Common.DialogLargeControlFont;
        public static Font DialogButtonFont => Common.DialogButtonFont;
        public static Font NewWebsiteWizardHeaderFont { get; } = new Font("Segoe UI", 14F);
        public static Font MainFormStatusBarFont { get; } = new Font("Segoe UI", 8F);
        public static Font GroupBoxTitleFont { get; } = new Font("Segoe UI", 9F, FontStyle.Bold);
        public static Font ArrowImageListBoxFont { get; } = new Font("Segoe UI", 9F);

        // Dialogs.
        public static Color DialogBackgroundColor => Dialog.DialogBackgroundColor;
        public static Color DialogElementTextColor => Dialog.DialogElementTextColor;
        public static Color LinkColor => Dialog.LinkColor;
        public static Color DisabledTextColor { get; } = Color.FromArgb(160, 160, 160);
        public static Color GrayedTextColor { get; } = Color.FromArgb(128, 128, 128);
        public static Color CueTextColor { get; } = Color.FromArgb(150, 150, 150);
        public static Color SelectedItemBackgroundColor { get; } = Color.FromArgb(204, 228, 247);
        public static Color HeaderAreaBackgroundColor { get; } = Color.FromArgb(242, 242, 242);
        public static Color FormElementThinBorderColor { get; } = Color.FromArgb(204, 204, 204);
        public static Color LineColorTop { get; } = Color.FromArgb(214, 214, 214);
        public static Color AssetManagementImagesDialogSeparatorColor { get; } = Color.FromArgb(214, 214, 214);
        public static Color TextEditBackgroundColor { get; } = Color.White;
        public static Color DialogTextBoxBackgroundColor { get; } = Color.White;
        public static Color DialogTextBoxNormalBorderColor { get; } = Color.FromArgb(190, 190, 190);
        public static Color DialogTextBoxHoverBorderColor { get; } = Color.FromArgb(120, 120, 120);
        public static Color DialogTextBoxFocusedBorderColor { get; } = Color.FromArgb(0, 102, 204);

        // Buttons.
        public static Color DialogButtonTextColor { get; } = Color.FromArgb(51, 51, 51);
        public static Color DialogButtonFocusRectangleNormalColor { get; } = Color.FromArgb(0, 102, 204);
        public static Color DialogButtonFocusRectangleHoverColor { get; } = Color.FromArgb(0, 82, 164);
        public static Color ButtonFocusRectangleColor { get; } = Color.FromArgb(0, 102, 204);
        public static Color InDialogButtonNormalTextColor { get; } = Color.FromArgb(51, 51, 51);
        public static Color InDialogButtonHoverTextColor { get; } = Color.FromArgb(0, 102, 204);
        public static Color FtpInfoButtonNormalTextColor { get; } = Color.FromArgb(51, 51, 51);
        public static Color FtpInfoButtonHoverTextColor { get; } = Color.FromArgb(0, 102, 204);
        public static StateColors FooterButtonColors { get; } = new StateColors
        {
            Normal = Color.FromArgb(51, 51, 51),
            Hover = Color.FromArgb(0, 102, 204),
            Selected = Color.FromArgb(0, 82, 164),
            HoverSelected = Color.FromArgb(0, 102, 204),
            Disabled = Color.FromArgb(160, 160, 160)
        };

        // Images.
        public static Color IconNormalColor { get; } = Color.FromArgb(90, 90, 90);
        public static Color IconSelectedColor { get; } = Color.FromArgb(0, 102, 204);
        public static Color NormalImageColor { get; } = Color.FromArgb(90, 90, 90);
        public static Color HotImageColor { get; } = Color.FromArgb(0, 102, 204);
        public static Color NormalBreadCrumbImageColor { get; } = Color.FromArgb(90, 90, 90);
        public static StateColors BreadCrumbNodeButtonForegroundColors { get; } = new StateColors
        {
            Normal = Color.FromArgb(51, 51, 51),
            Hover = Color.FromArgb(0, 102, 204),
            Selected = Color.FromArgb(0, 0, 0),
            HoverSelected = Color.FromArgb(0, 102, 204),
            Disabled = Color.FromArgb(160, 160, 160)
        };

        // Lists.
        public static Color ArrowImageListBoxBackgroundColor { get; } = Color.FromArgb(245, 245, 245);
        public static Color ArrowImageListBoxTextColor { get; } = Color.FromArgb(51, 51, 51);
        public static Color ArrowImageListBoxArrowTextColor { get; } = Color.White;

        // Main window.
        public static Color MainFormTreeListNormalBackgroundColor { get; } = Color.White;
        public static Color MainFormTreeListNormalForegroundColor { get; } = Color.FromArgb(51, 51, 51);
        public static Color MainFormTreeListHoverItemBackgroundColor { get; } = Color.FromArgb(229, 241, 251);
        public static Color MainFormTreeListSelectedItemBackgroundColor { get; } = Color.FromArgb(204, 228, 247);
        public static Color MainFormTreeListSelectedItemForegroundColor { get; } = Color.Black;
        public static Color MainFormBelowRibbonSeparatorColor { get; } = Color.FromArgb(214, 214, 214);
        public static Color MainFormRibbonContentNormalTextColor { get; } = Color.FromArgb(51, 51, 51);
        public static Color MainFormRibbonContentHoverTextColor { get; } = Color.FromArgb(0, 102, 204);
        public static Color MainFormRibbonContentPressedTextColor { get; } = Color.FromArgb(0, 82, 164);
        public static Color MainFormRibbonContentDisabledTextColor { get; } = Color.FromArgb(160, 160, 160);
        public static Color MainFormRibbonSubMenuNormalShortcutColor { get; } = Color.FromArgb(128, 128, 128);
        public static Color MainFormRibbonSubMenuHoverShortcutColor { get; } = Color.FromArgb(51, 51, 51);
        public static Color MainFormRibbonStatusBarNormalTextColor { get; } = Color.FromArgb(51, 51, 51);
        public static Color BarContentCheckedTextColor { get; } = Color.FromArgb(0, 102, 204);

        // New website wizard.
        public static Color NewWebsiteWizardHeaderBackgroundColor { get; } = Color.FromArgb(242, 242, 242);
        public static Color NewWebsiteWizardHeaderTextColor { get; } = Color.FromArgb(51, 51, 51);
        public static Color NewWebsiteWizardContentBackgroundColor { get; } = Color.White;
        public static CombinedLayoutSelectAppearanceInfos NewWebsiteWizardCombinedLayoutSelectAppearanceInfos { get; } =
            new CombinedLayoutSelectAppearanceInfos { BackgroundColor = Color.White };

        // Galleries and pickers.
        public static ArticleSelectGalleryDimensions ArticleSelectGalleryDimensions { get; } = new ArticleSelectGalleryDimensions
        {
            GroupFont = new Font("Segoe UI", 9F, FontStyle.Bold),
            ItemFont = new Font("Segoe UI", 9F),
            BackgroundColor = Color.White,
            SeparatorLineColor = Color.FromArgb(214, 214, 214),
            IconNormalColor = Color.FromArgb(90, 90, 90),
            IconSelectedColor = Color.White,
            GroupTextColor = Color.FromArgb(51, 51, 51),
            ItemNormalTextColor = Color.FromArgb(51, 51, 51),
            ItemNormalHoverTextColor = Color.FromArgb(0, 102, 204),
            ItemSelectedTextColor = Color.White,
            ItemSelectedHoverTextColor = Color.White,
            ItemNormalBackgroundColor = Color.White,
            ItemNormalHoverBackgroundColor = Color.FromArgb(229, 241, 251),
            ItemSelectedBackgroundColor = Color.FromArgb(0, 102, 204),
            ItemSelectedHoverBackgroundColor = Color.FromArgb(0, 82, 164)
        };

        public static PageTemplatesDimensions PageTemplatesDimensions { get; } = new PageTemplatesDimensions
        {
            BackColor = Color.White,
            SelectedBackColor = Color.FromArgb(204, 228, 247),
            SeparatorColor = Color.FromArgb(214, 214, 214),
            SelectedNormalTextColor = Color.Black,
            SelectedHoverTextColor = Color.FromArgb(0, 102, 204),
            UnselectedNormalTextColor = Color.FromArgb(51, 51, 51),
            UnselectedHoverTextColor = Color.FromArgb(0, 102, 204),
            Font = new Font("Segoe UI", 9F),
            GlobalHeight = 32,
            GlobalPaddingX = 8,
            SelectedHeight = 32,
            SelectedPaddingX = 8,
            SelectedWidth = 120,
            ItemDistanceX = 4,
            SkinElementName = "Button"
        };
    }
}
