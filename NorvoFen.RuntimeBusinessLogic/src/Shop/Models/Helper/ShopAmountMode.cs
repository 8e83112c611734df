/*
 * Whether a shop amount is absolute or a percentage.
 */
namespace NorvoFen.RuntimeBusinessLogic.Shop.Models.Helper
{
	public enum ShopAmountMode
	{
		Absolute,
		Percentage,
	}
}
