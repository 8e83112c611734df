/*
 * Creates discount certificate codes and checks them against existing discounts. New takes the
 * first eight characters of "Z" plus a ShortId encoding of a random number, puts a dash after the
 * fourth, and tries up to MaxLoopCount times for a code no discount uses; if all collide it
 * returns the full undashed string unchecked.
 */
using ZetaShortPaths;
using NorvoFen.RuntimeBusinessLogic.Shop.Controllers.Primary;
using NorvoFen.RuntimeBusinessLogic.Shop.Infrastructure;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary;
using System;
using System.Linq;
using System.Security.Cryptography;

namespace NorvoFen.RuntimeBusinessLogic.Shop.ModelsHelper;

public static class DiscountCertCodeGenerator
{
    private const int MaxLoopCount = 10;

    private static string coreGenerateFull()
    {
        var chars = $"Z{ShortId.Encode(nextRandomValue(), 0).ToUpperInvariant()}";

        return chars;
    }

    private static ulong nextRandomValue()
    {
        const ulong highBit = 1UL << 59;
        var value = BitConverter.ToUInt64(RandomNumberGenerator.GetBytes(sizeof(ulong)), 0);
        // Keeping bits 0–58 and setting bit 59 puts every value in [2^59, 2^60).
        return (value & (highBit - 1)) | highBit;
    }

    public static string New(ShopContext context)
    {
        for (var i = 0; i < MaxLoopCount; i++)
        {
            var raw = coreGenerateFull().Substring(0, 8);
            var result = raw.Insert(4, "-");
            if (!ExistsDiscountCode(result, context))
            {
                return result;
            }
        }

        return coreGenerateFull();
    }

    public static bool ExistsDiscountCode(string code, ShopContext context, int ignoreID = 0)
    {
        if (!string.IsNullOrWhiteSpace(code))
        {
            var models = new ShopDiscountController(context).GetAll();
            // Loads all discounts on every check and skips the Id given as ignoreID.
            return models.Any(d => d.Code.EqualsNoCase(code) && d.Id != ignoreID);
        }

        return false;
    }
}
