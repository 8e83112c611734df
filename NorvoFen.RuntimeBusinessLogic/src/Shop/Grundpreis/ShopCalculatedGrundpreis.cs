/*
 * Holds a computed base price: the price per base amount, its currency, the base amount, its unit
 * and the display text.
 */
namespace NorvoFen.RuntimeBusinessLogic.Shop.Grundpreis {
	public sealed class ShopCalculatedGrundpreis {
		public decimal Value1 { get; set; }

		public string Unit1 { get; set; }

		public decimal Value2 { get; set; }

		public string Unit2 { get; set; }

		public string Formatted { get; set; }
	}
}
