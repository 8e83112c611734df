/*
 * Pairs a unit name with the number of that unit that make one SI unit of its group.
 */
namespace NorvoFen.RuntimeBusinessLogic.Shop.Grundpreis {
	public sealed class ShopGrundpreisUnit {
		public string Unit { get; set; }

		public decimal SiFactor { get; set; }
	}
}
