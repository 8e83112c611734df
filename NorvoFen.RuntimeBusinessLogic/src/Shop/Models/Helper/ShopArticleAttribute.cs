/*
 * Input kinds for shop article attributes, each with a German display description.
 */
using System.ComponentModel;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Models.Helper
{
	public enum ShopArticleAttribute
	{
		[Description("Text einzeilig")]
		TextSingleLine,

		[Description("Text mehrzeilig")]
		TextMultiLine,

		[Description("Auswahlliste")]
		Select,

		[Description("Zahl")]
		Numeric,
	}
}
