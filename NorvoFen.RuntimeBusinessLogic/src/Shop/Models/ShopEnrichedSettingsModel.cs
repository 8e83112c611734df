/*
 * In-memory bundle without a table, filled by ShopSettingsController: the stored settings, the
 * simple-mode flag and the default legal entity.
 */
using SQLite;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Models
{
	public sealed class ShopEnrichedSettingsModel
	{
		public ShopSettingsModel CoreModel { get; set; }
		public bool IsSimpleShopMode { get; set; }
		public ShopLegalEntityModel SimpleModeLegalEntity { get; set; }
	}
}
