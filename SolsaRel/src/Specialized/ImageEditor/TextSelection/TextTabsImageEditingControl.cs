/*
 * Text-tab strip that hands the image-editing dimensions unchanged to the base control, which does
 * all layout and selection.
 */
using SolsaRel.Skinning;
using SolsaRel.Specialized.TextTabs;

namespace SolsaRel.Specialized.ImageEditor.TextSelection
{
	public class TextTabsImageEditingControl : TextTabsBaseControl
	{
		public TextTabsImageEditingControl()
			: base(SkinHelper.TextTabsImageEditingDimensions)
		{}
	}
}
