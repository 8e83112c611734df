/*
 * Turns one legacy form asset into values on a new web article. CoreConvert builds a form-level
 * settings model from the asset and maps each legacy element to a new element model. It then hands
 * both to HtmlFormController, which writes them into the article's Values; storing the article is
 * left to the caller. Element types go through a switch that joins single-line and multi-line text
 * fields under one legacy type.
 */
namespace NorvoFen.Upgrading.NewConverterRuntime.Upgrading.Web.Core.ToV125.FormAssetsConversion
{
    using System;
    using System.Linq;
    using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;
    using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Specialized.HtmlForm;

    /// <summary>
    /// WebProjectCoreFormConverter
    /// </summary>
    internal static class WebProjectCoreFormConverter
    {
        /// <summary>
        /// CoreConvert
        /// </summary>
        /// <param name="legacyFormAsset"></param>
        /// <param name="newArticle"></param>
        public static void CoreConvert(LegacyFormAssetModel legacyFormAsset, WebArticle newArticle)
        {
            // The settings model is built from the same asset whose Elements are mapped below, so
            // its ElementCount describes the element list written afterwards.
            var formModel = convertOneAsset(legacyFormAsset);
            // The form settings are written first, then the element list is written as a separate
            // step.
            HtmlFormController.PutModelToArticle(newArticle.Values, formModel);

            // Element order is kept, so element i of the new form matches element i of the legacy
            // asset.
            var elementModels = legacyFormAsset.Elements.Select(e => convertOneElement(e)).ToArray();
            HtmlFormController.PutModelsToArticle(newArticle.Values, elementModels);
        }

        /// <summary>
        /// ElementCount is counted by enumerating Elements, apart from the mapping in CoreConvert,
        /// so the two agree when that sequence yields the same items each time it is read.
        /// </summary>
        private static HtmlFormModel convertOneAsset(LegacyFormAssetModel legacyFormAsset)
        {
            return new HtmlFormModel
            {
                ActionUrl = legacyFormAsset.ActionUrl,
                ElementCount = legacyFormAsset.Elements.Count(),
                EmailAddress = legacyFormAsset.EMailAddress,
                EmailSubject = legacyFormAsset.EMailSubject,
                ErrorPageUrl = legacyFormAsset.ErrorPageUrl,
                ErrorPageUrlTarget = legacyFormAsset.ErrorPageUrlTarget,
                SuccessPageUrl = legacyFormAsset.SuccessPageUrl,
                SuccessPageUrlTarget = legacyFormAsset.SuccessPageUrlTarget,
            };
        }

        /// <summary>
        /// Most fields are copied one to one; Height, Type, Value and InputType are the ones this
        /// method derives or sets itself.
        /// </summary>
        private static HtmlFormElementModel convertOneElement(LegacyFormAssetElementModel legacyElement)
        {
            // Multi-line elements have their height capped at 10, so a legacy height of 25 becomes
            // 10 while 4 stays 4; single-line heights pass through unchanged. Value falls back to
            // the legacy Values list joined with ";" when Value is null, empty or whitespace, so
            // "red" and "blue" give "red;blue". When Values is empty the original Value is kept,
            // even if blank. InputType is set to an empty string here.
            return new HtmlFormElementModel
            {
                Attributes = legacyElement.Attributes,
                DefaultValue = legacyElement.DefaultValue,
                Height = legacyElement.IsMultiLine ? Math.Min(10, legacyElement.Height) : legacyElement.Height,
                InputType = string.Empty,
                IsMultiLine = legacyElement.IsMultiLine,
                IsRequired = legacyElement.IsRequired,
                Name = legacyElement.Name,
                Type = mapType(legacyElement.ElementType, legacyElement.IsMultiLine),
                Value = string.IsNullOrWhiteSpace(legacyElement.Value) && legacyElement.Values.Count > 0
                    ? string.Join(@";", legacyElement.Values)
                    : legacyElement.Value,
                Width = legacyElement.Width,
            };
        }

        /// <summary>
        /// Text fields split into single-line and multi-line types; every other type maps one to
        /// one.
        /// </summary>
        private static HtmlFormElementType mapType(LegacyFormAssetElementType legacy, bool isMultiLine)
        {
            // The isMultiLine flag passed in is the same one that caps the height above, so a
            // multi-line text field becomes a MemoField with a height of at most 10.
            switch (legacy)
            {
                case LegacyFormAssetElementType.TextField:
                    return isMultiLine ? HtmlFormElementType.MemoField : HtmlFormElementType.TextField;
                case LegacyFormAssetElementType.ComboField:
                    return HtmlFormElementType.ComboField;
                case LegacyFormAssetElementType.RadioField:
                    return HtmlFormElementType.RadioField;
                case LegacyFormAssetElementType.CheckField:
                    return HtmlFormElementType.CheckField;
                case LegacyFormAssetElementType.HiddenField:
                    return HtmlFormElementType.HiddenField;
                case LegacyFormAssetElementType.DescriptionField:
                    return HtmlFormElementType.DescriptionField;
                case LegacyFormAssetElementType.SeparatorField:
                    return HtmlFormElementType.SeparatorField;
                case LegacyFormAssetElementType.FileUploadField:
                    return HtmlFormElementType.FileUploadField;
                default:
                    // A legacy type with no mapping throws here, which aborts the conversion of
                    // the whole project.
                    throw new ArgumentOutOfRangeException(nameof(legacy), legacy, null);
            }
        }
    }
}
