/*
 * Whether shipment cost is based on price or weight.
 */
using System.ComponentModel;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Models.Helper
{
	public enum ShopShipmentCostKind
	{
		[Description("Preis-basiert")]
		PriceBased,

		[Description("Gewichts-basiert")]
		WeightBased,
	}
}
