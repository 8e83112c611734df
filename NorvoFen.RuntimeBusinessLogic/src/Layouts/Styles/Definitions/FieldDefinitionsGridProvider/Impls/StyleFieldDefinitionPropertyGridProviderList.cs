/*
 * Exposes a list field definition to a property grid through ListValues, which reads and writes
 * the owner's list text unchanged; every other grid property comes from the single-line base.
 */
using System.ComponentModel;
using System.Drawing.Design;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.RuntimeBase.Localization;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Impls;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Core;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Impls
{
    public class StyleFieldDefinitionPropertyGridProviderList : StyleFieldDefinitionPropertyGridProviderBaseSingleLine
    {
        protected internal StyleFieldDefinitionPropertyGridProviderList(WebStyleFieldDefinitionBase owner)
            : base(owner)
        {
        }

        /// <summary>
        /// MultilineStringEditor lets the grid edit the value in a multi-line text box, so the text
        /// may contain line breaks; the string reaches Owner.ListValues as typed.
        /// </summary>
        [LocalizableCategory("Category_Standard", typeof(StyleFieldResources)), LocalizableDisplayName("DisplayName_ListValues", typeof(StyleFieldResources))]
        [Editor(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(UITypeEditor))]
        public string ListValues
        {
            get { return Owner.ListValues; }
            set { Owner.ListValues = value; }
        }
    }
}
