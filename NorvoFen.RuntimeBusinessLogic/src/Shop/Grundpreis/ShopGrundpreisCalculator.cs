/*
 * Computes a base price, meaning the product's price scaled to a reference quantity such as per
 * kg. Both units are looked up in the ShopGrundpreisHelper table, both quantities are converted to
 * the group's SI unit, and the price is scaled by their ratio. An unknown unit or a quantity of
 * zero or less gives an empty result, with zero values and null strings.
 */
using ZetaShortPaths;
using NorvoFen.RuntimeBusinessLogic.Shop.Infrastructure;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Grundpreis {
	public static class ShopGrundpreisCalculator {
		public static ShopCalculatedGrundpreis CalculateGrundpreis(decimal preis, string currencyCode, decimal grundpreisMasseinheit, string grundpreisMasseinheitUnit, decimal grundpreisBasiseinheit, string grundpreisBasiseinheitUnit) {
			var groups = ShopGrundpreisHelper.GetGroups();
			var allUnits = groups.SelectMany(g => g.Units).ToArray();

			// Units match case-insensitively. SingleOrDefault throws if a unit name occurs in more
			// than one group or more than once overall, so the table must keep unit names unique.
			var masseinheitGroup = groups.SingleOrDefault(g => g.Units.Count(u => u.Unit.EqualsNoCase(grundpreisMasseinheitUnit)) > 0);
			var masseinheitUnit = allUnits.SingleOrDefault(a => a.Unit.EqualsNoCase(grundpreisMasseinheitUnit));

			var basiseinheitGroup = groups.SingleOrDefault(g => g.Units.Count(u => u.Unit.EqualsNoCase(grundpreisBasiseinheitUnit)) > 0);
			var basiseinheitUnit = allUnits.SingleOrDefault(a => a.Unit.EqualsNoCase(grundpreisBasiseinheitUnit));

            if ((masseinheitGroup == null) || (masseinheitUnit == null) || (basiseinheitGroup == null) || (basiseinheitUnit == null)) {
				return new ShopCalculatedGrundpreis();
			}

			if ((grundpreisMasseinheit <= decimal.Zero) || (grundpreisBasiseinheit <= decimal.Zero)) {
				return new ShopCalculatedGrundpreis();
			}

			var normalizedGrundpreisMasseinheit = normalize(grundpreisMasseinheit, masseinheitUnit);
			var normalizedGrundpreisBasiseinheit = normalize(grundpreisBasiseinheit, basiseinheitUnit);
			// Example: preis 2.50 for 500 g with base 1 kg gives 500/1000 = 0.5 and 1/1 = 1, so xx
			// = 2.50 * 1 / 0.5 = 5.00.
			var xx = (preis * normalizedGrundpreisBasiseinheit) / normalizedGrundpreisMasseinheit;

			var v2 = grundpreisBasiseinheit;

			// A base amount of exactly 1 leaves out the number, giving "…EUR/kg". With a base of
			// 100 g the text reads "…EUR/100 g".
			var resultFormatted = (v2 == decimal.One) ? ($@"{ShopHelper.FormatCurrency(xx)} {currencyCode}/{basiseinheitUnit.Unit}") : ($@"{ShopHelper.FormatCurrency(xx)} {currencyCode}/{roundIntelli(v2)} {basiseinheitUnit.Unit}");

			var r = new ShopCalculatedGrundpreis {
				Value1 = xx,
				Unit1 = currencyCode,
				Value2 = v2,
				Unit2 = basiseinheitUnit.Unit,
				Formatted = resultFormatted
			};
			return r;
		}

		/// <summary>
		/// Whole amounts print as plain integers, for example 100 gives "100". Fractional amounts
		/// such as 0.5 go through FormatCurrency. An amount outside the int range makes the
		/// decimal-to-int cast throw OverflowException.
		/// </summary>
		private static string roundIntelli(decimal v) {
			if ((int)v != v) {
				return ShopHelper.FormatCurrency(v);
			}

			return ((int)v).ToString();
		}

		/// <summary>
		/// Dividing by SiFactor converts to the SI unit: 250 ml / 1000 = 0.25 L, and 2 m³ / 0.001 =
		/// 2000 L. No unit in the table has a factor of zero.
		/// </summary>
		private static decimal normalize(decimal realValue, ShopGrundpreisUnit u) {
			return realValue / u.SiFactor;
		}
	}
}
