/*
 * Fields for Grundpreis handling: an optional switch, Masseinheit and Basiseinheit value-unit
 * pairs, and two value-unit pairs holding the latest calculation result. The switch and input
 * values are nullable; the results are not.
 */
namespace NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary
{
	public interface IShopGrundpreisCapable
	{
		bool? UseGrundpreis { get; set; }

		decimal? GrundpreisMasseinheitValue { get; set; }
		string GrundpreisMasseinheitUnit { get; set; }

		decimal? GrundpreisBasiseinheitValue { get; set; }
		string GrundpreisBasiseinheitUnit { get; set; }

		decimal LatestCalculationResultValue1 { get; set; }
		string LatestCalculationResultUnit1 { get; set; }

		decimal LatestCalculationResultValue2 { get; set; }
		string LatestCalculationResultUnit2 { get; set; }
	}
}
