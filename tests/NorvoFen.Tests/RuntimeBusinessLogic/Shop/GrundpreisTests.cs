using NorvoFen.RuntimeBusinessLogic.Shop.Grundpreis;
using Xunit;

namespace NorvoFen.Tests.RuntimeBusinessLogic.Shop
{
    public class GrundpreisTests
    {
        [Fact]
        public void CalculatesThePricePerBaseUnit()
        {
            // 2.99 EUR for 500 g is 5.98 EUR per kg.
            var perKilogram = ShopGrundpreisCalculator.CalculateGrundpreis(2.99m, "EUR", 500, "g", 1, "kg");
            Assert.Equal(5.98m, perKilogram.Value1);
            Assert.Equal("kg", perKilogram.Unit2);
            Assert.EndsWith(" EUR/kg", perKilogram.Formatted);

            // A base amount other than one is named: per 100 ml.
            var per100Millilitres = ShopGrundpreisCalculator.CalculateGrundpreis(3.00m, "EUR", 1, "L", 100, "ML");
            Assert.Equal(0.30m, per100Millilitres.Value1);
            Assert.EndsWith(" EUR/100 ml", per100Millilitres.Formatted);
        }

        [Fact]
        public void UnknownUnitsAndAmountsOfZeroGiveNoPrice()
        {
            Assert.Null(ShopGrundpreisCalculator.CalculateGrundpreis(2.99m, "EUR", 500, "Stück", 1, "kg").Formatted);
            Assert.Null(ShopGrundpreisCalculator.CalculateGrundpreis(2.99m, "EUR", 0, "g", 1, "kg").Formatted);
        }
    }
}
