/*
 * Checks shop option values for required fields and collects failure messages in a result instead
 * of throwing for them. A field with validation is either always required or required only while
 * another field's effective value equals a given value. The effective value is the stored value,
 * or the info's default when the stored one is empty. Cancellation is checked once for each field
 * that is validated.
 */
using System.Collections.Generic;
using System.Linq;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.Common;
using NorvoFen.RuntimeBusinessLogic.Shop.Controllers.Primary;
using NorvoFen.RuntimeBusinessLogic.Shop.Infrastructure;
using NorvoFen.RuntimeBusinessLogic.Shop.ViewModels;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Shop.ModelsHelper.Validation
{
    public class ShopOptionValueValidationController
    {
        private ShopContext _shopContext;

        public ShopOptionValueValidationController(ShopContext context)
        {
            _shopContext = context;
        }

        public ShopOptionValueValidationResult Validate(ShopOptionValueValidationInformation information)
        {
            // Validates against every option value loaded through ShopOptionValueController.
            return Validate(information, new ShopOptionValueController(_shopContext).GetAllOptionValues());
        }

        public ShopOptionValueValidationResult Validate(ShopOptionValueValidationInformation information, IEnumerable<ShopOptionValueViewModel> values)
        {
            ShopOptionValueValidationResult result = new ShopOptionValueValidationResult();
            List<ShopOptionValueViewModel> valuesList = values.ToList();
            foreach (ShopOptionValueViewModel model in valuesList)
            {
                if (model.Info.Validation == null) { continue; }

                if (!model.Info.Validation.Required && model.Info.Validation.RequiredIfField == null) { continue; }

                // A required field never reaches the conditional check, so Required wins when both
                // are set.
                if (model.Info.Validation.Required)
                {
                    CancelHelper.CheckThrowCancel(information.Cancelable);
                    if (!string.IsNullOrWhiteSpace(getEffectiveValue(model)))
                    {
                        continue;
                    }

                    result.ValidationErrors.Add($"Feld „{model.Info.Description}“ muss ausgefüllt sein.");
                    continue;
                }

                if (model.Info.Validation.RequiredIfField != null)
                {
                    CancelHelper.CheckThrowCancel(information.Cancelable);

                    // First throws when no value has the referenced key. A referenced field that
                    // is itself conditional is rejected as nested validation.
                    ShopOptionValueViewModel otherValue = valuesList.First(a => a.Info.Key.EqualsNoCase(model.Info.Validation.RequiredIfField.Key));

                    if (otherValue.Info.Validation?.RequiredIfField != null)
                    {
                        throw new ZpRuntimeBusinessLogicException($"Verschachtelte Validierungen (Feld „{model.Info.Key}“ auf „{otherValue.Info.Key}“) sind nicht erlaubt.");
                    }

                    // Compares the other field's effective value, so that field's default counts
                    // when its stored value is empty.
                    if (getEffectiveValue(otherValue).EqualsNoCase(model.Info.Validation.RequiredIfField.Value))
                    {
                        if (string.IsNullOrWhiteSpace(getEffectiveValue(model)))
                        {
                            result.ValidationErrors.Add($"Feld „{model.Info.Description}“ muss ausgefüllt sein.");
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// A whitespace-only stored value is returned as is rather than replaced by the default,
        /// and callers then treat it as blank.
        /// </summary>
        private static string getEffectiveValue(ShopOptionValueViewModel value)
        {
            if (!string.IsNullOrEmpty(value.Model.Value)) { return value.Model.Value; }
            return value.Info.DefaultValue;
        }
    }
}
