/*
 * Defines the field definition for the inheritance-select field type. It takes a localized default
 * name, cannot be resized vertically and is not HTML, and it shows its settings through the
 * general-purpose property grid provider.
 */
using NorvoFen.LegacyRuntimeBase.Localization;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles.FieldDefinitions.GridProvider;
using NorvoFen.LegacyRuntimeBusinessLogic.Properties;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles.FieldDefinitions
{
    public class WebStyleFieldDefinitionInheritanceSelect : WebStyleFieldDefinitionBase
    {
        public WebStyleFieldDefinitionInheritanceSelect(WebStyleBase style)
            : base(StyleFieldType.InheritanceSelect, style)
        {
            // Setting Name here lets a new instance pass the name check in Validate. LoadValues
            // later overwrites it with the stored name.
            Name = Resources.SR_WebStyleFieldDefinitionItemTemplateSelect_WebStyleFieldDefinitionInheritanceSelect_View;
        }
        public override bool IsCapableOfBeingResizedInY => false;

        public override bool IsHtmlFieldType => false;

        /// <summary>
        /// A new provider is created on each access and wraps this instance.
        /// </summary>
        public override StyleFieldDefinitionPropertyGridProviderBase PropertyGridProvider
            => new StyleFieldDefinitionPropertyGridProviderGeneralPurposeBase(this);

    }
}
