using System.Drawing;
using SolsaRel.Specialized.TextTabs;

namespace SolsaRel.Skinning
{
    /// <summary>
    /// The dimension sets of the text tab strips.
    /// </summary>
    public static partial class SkinHelper
    {
        public static TextTabsDimensions TextTabsImageEditingDimensions { get; } = new TextTabsDimensions
        {
            GlobalAlignment = TextTabAlignment.Left,
            BackColor = Color.FromArgb(242, 242, 242),
            SelectedBackColor = Color.White,
            HoverBackColor = Color.FromArgb(229, 241, 251),
            SeparatorColor = Color.FromArgb(214, 214, 214),
            SelectedNormalTextColor = Color.Black,
            SelectedHoverTextColor = Color.FromArgb(0, 102, 204),
            UnselectedNormalTextColor = Color.FromArgb(51, 51, 51),
            UnselectedHoverTextColor = Color.FromArgb(0, 102, 204),
            Font = new Font("Segoe UI", 9F),
            CheckedFont = new Font("Segoe UI", 9F, FontStyle.Bold),
            GlobalHeight = 32,
            GlobalPaddingX = 10,
            SelectedHeight = 32,
            SelectedPaddingX = 10,
            SelectedWidth = 0,
            ItemSeparatorDistanceX = 1,
            SkinElementName = "Button"
        };

        public static TextTabsDimensions TextTabsSmallDimensions { get; } = new TextTabsDimensions
        {
            GlobalAlignment = TextTabAlignment.Left,
            BackColor = Color.White,
            SelectedBackColor = Color.FromArgb(242, 242, 242),
            HoverBackColor = Color.FromArgb(229, 241, 251),
            SeparatorColor = Color.FromArgb(214, 214, 214),
            SelectedNormalTextColor = Color.Black,
            SelectedHoverTextColor = Color.FromArgb(0, 102, 204),
            UnselectedNormalTextColor = Color.FromArgb(51, 51, 51),
            UnselectedHoverTextColor = Color.FromArgb(0, 102, 204),
            Font = new Font("Segoe UI", 8F),
            CheckedFont = new Font("Segoe UI", 8F, FontStyle.Bold),
            GlobalHeight = 24,
            GlobalPaddingX = 8,
            SelectedHeight = 24,
            SelectedPaddingX = 8,
            SelectedWidth = 0,
            ItemSeparatorDistanceX = 1,
            SkinElementName = "Button"
        };
    }
}
