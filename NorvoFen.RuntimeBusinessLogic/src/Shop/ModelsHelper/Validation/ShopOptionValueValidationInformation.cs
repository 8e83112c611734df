/*
 * Carries the optional Cancelable that validation checks before evaluating each field.
 */
using NorvoFen.CommonInterfaces;
using Ralvenor.VoyagerLibrary.Common.IO;

namespace NorvoFen.RuntimeBusinessLogic.Shop.ModelsHelper.Validation
{
    public sealed class ShopOptionValueValidationInformation
    {
        public Cancelable? Cancelable { get; set; }
    }
}
