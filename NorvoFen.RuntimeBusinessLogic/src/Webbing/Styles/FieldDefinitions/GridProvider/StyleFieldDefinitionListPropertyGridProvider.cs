/*
 * Shows a list field definition in a property grid. Its only added setting is the list-values
 * text, which is edited in a multiline editor and read from and written to the owner.
 */
using System.ComponentModel;
using System.ComponentModel.Design;
using NorvoFen.RuntimeBase.Localization;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Styles.FieldDefinitions.GridProvider
{
    public class StyleFieldDefinitionListPropertyGridProvider : StyleFieldDefinitionPropertyGridProviderGeneralPurposeBase
    {
        protected internal StyleFieldDefinitionListPropertyGridProvider(WebStyleFieldDefinitionBase owner)
            : base(owner) { }

        /// <summary>
        /// The multiline editor lets the text span several lines in the grid. The string is handed
        /// to the owner as entered.
        /// </summary>
        [Editor(typeof(MultilineStringEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [LocalizableDisplayName("Str_StyleFieldGridProvider_DisplayName_ListValues", typeof(StyleFieldResources))]
        [LocalizableCategory("Str_StyleFieldGridProvider_Category_Values", typeof(StyleFieldResources))]
        public string ListValues { get { return Owner.ListValues; } set { Owner.ListValues = value; } }
    }
}
