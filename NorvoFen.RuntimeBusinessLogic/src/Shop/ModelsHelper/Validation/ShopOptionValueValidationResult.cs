/*
 * Collects validation messages. The extensions treat a null result as error-free, and they join
 * messages with the platform line separator.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace NorvoFen.RuntimeBusinessLogic.Shop.ModelsHelper.Validation
{
    public sealed class ShopOptionValueValidationResult
    {
        public List<string> ValidationErrors { get; } = new();
    }

    public static class ShopOptionValueValidationResultExtensions
    {
        public static bool HasErrors(this ShopOptionValueValidationResult result)
        {
            return result?.ValidationErrors != null && result.ValidationErrors.Any();
        }

        public static string GetCumulatedErrorMessage(this ShopOptionValueValidationResult result)
        {
            if (!HasErrors(result)) { return string.Empty; }

            // Two errors become two lines separated by Environment.NewLine, with no trailing
            // separator; with no errors the result is an empty string.
            return String.Join(Environment.NewLine, result.ValidationErrors);
        }
    }
}
