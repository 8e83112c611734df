/*
 * Groups units of one kind, names their SI unit, and carries a default base unit and amount.
 */
namespace NorvoFen.RuntimeBusinessLogic.Shop.Grundpreis {
	public sealed class ShopGrundpreisUnitGroup {
		public string Name { get; set; }

		public string Si { get; set; }

		public ShopGrundpreisUnit[] Units { get; set; }

		public string DefaultSelectBasiseinheitUnit { get; set; }

		public decimal DefaultSelectBasiseinheitValue { get; set; }
	}
}
