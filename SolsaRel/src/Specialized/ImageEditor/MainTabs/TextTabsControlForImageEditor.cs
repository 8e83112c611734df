/*
 * Tab strip for the image editor's main tabs: small text-tab dimensions with every tab centered.
 */
using SolsaRel.Skinning;
using SolsaRel.Specialized.TextTabs;

namespace SolsaRel.Specialized.ImageEditor.MainTabs
{
	public class TextTabsControlForImageEditor : TextTabsBaseControl
	{
		public TextTabsControlForImageEditor()
			: base(SkinHelper.TextTabsSmallDimensions.CloneSetGlobalAlignment(TextTabAlignment.Center))
		{}
	}
}
