/*
 * Provides the fixed table of base-price unit groups for volume, weight, length and area. Each
 * unit's SiFactor is how many of that unit make one SI unit of its group, for example 1000 g per
 * kg. The arrays are built anew on each call, so changes made by a caller do not reach later
 * calls. Unit names have to stay unique across all groups, ignoring case, because the calculator
 * looks them up with SingleOrDefault.
 */
namespace NorvoFen.RuntimeBusinessLogic.Shop.Grundpreis {
	public static class ShopGrundpreisHelper {
		public static ShopGrundpreisUnitGroup[] GetGroups() {
			return new ShopGrundpreisUnitGroup[] {
				new ShopGrundpreisUnitGroup {
					// In every group, the unit named in Si is the one whose SiFactor is 1.0, and
					// it is also the default base unit.
					Name = "Volumen",
					Si = "L",
					Units = new [] {
						new ShopGrundpreisUnit { Unit = "ml", SiFactor = 1000.0m },
						new ShopGrundpreisUnit { Unit = "cl", SiFactor = 100.0m },
						new ShopGrundpreisUnit { Unit = "L", SiFactor = 1.0m },
						new ShopGrundpreisUnit { Unit = "m³", SiFactor = 0.001m }
					},
					DefaultSelectBasiseinheitUnit = "L",
					DefaultSelectBasiseinheitValue = 1.0m
				},
				new ShopGrundpreisUnitGroup {
					Name = "Gewicht",
					Si = "kg",
					Units = new [] {
						new ShopGrundpreisUnit { Unit = "mg", SiFactor = 1000000.0m },
						new ShopGrundpreisUnit { Unit = "g", SiFactor = 1000.0m },
						new ShopGrundpreisUnit { Unit = "kg", SiFactor = 1.0m }
					},
					DefaultSelectBasiseinheitUnit = "kg",
					DefaultSelectBasiseinheitValue = 1.0m
				},
				new ShopGrundpreisUnitGroup {
					Name = "Größe",
					Si = "m",
					Units = new [] {
						new ShopGrundpreisUnit { Unit = "mm", SiFactor = 1000.0m },
						new ShopGrundpreisUnit { Unit = "cm", SiFactor = 100.0m },
						new ShopGrundpreisUnit { Unit = "m", SiFactor = 1.0m }
					},
					DefaultSelectBasiseinheitUnit = "m",
					DefaultSelectBasiseinheitValue = 1.0m
				},
				new ShopGrundpreisUnitGroup {
					Name = "Fläche",
					Si = "m²",
					Units = new [] {
						new ShopGrundpreisUnit { Unit = "m²", SiFactor = 1.0m }
					},
					DefaultSelectBasiseinheitUnit = "m²",
					DefaultSelectBasiseinheitValue = 1.0m
				}
			};
		}
	}
}
