/*
 * Puts a file-select style field definition into a property grid. It wraps the owner given to the
 * constructor and passes two settings straight through to it: the allowed file types and the
 * none-button flag. The provider keeps no state of its own, so every read and write lands on that
 * owner.
 */
using System.ComponentModel;
using Ralvenor.VoyagerLibrary.Tools;
using NorvoFen.RuntimeBase.Localization;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Impls;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Base;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Impls
{
    public class StyleFieldDefinitionPropertyGridProviderFileSelect : StyleFieldDefinitionPropertyGridProviderBaseSingleLine
    {
        /// <summary>
        /// Only subclasses and this assembly can call this; the owner is handed to the base class,
        /// which keeps it for the properties below.
        /// </summary>
        protected internal StyleFieldDefinitionPropertyGridProviderFileSelect(WebStyleFieldDefinitionBase owner)
            : base(owner)
        {
        }

        /// <summary>
        /// Shadows the base Owner inside this class so the settings below reach the file-select
        /// members. The cast throws InvalidCastException when the constructor got a different
        /// definition type. Browsable(false) keeps it out of the grid.
        /// </summary>
        [Browsable(false)]
        private WebStyleFieldDefinitionFileSelect Owner
        {
            get
            {
                return (WebStyleFieldDefinitionFileSelect) base.Owner;
            }
        }

        [LocalizableCategory("Category_Standard", typeof(StyleFieldResources))]
        [LocalizableDisplayName("DisplayName_AllowedFileTypes", typeof(StyleFieldResources))]
        public string AllowedFileTypes
        {
            get { return Owner.AllowedFileTypes; }
            set { Owner.AllowedFileTypes = value; }
        }

        /// <summary>
        /// DefaultValue(true) only tells the grid that true is the default, for bold display and
        /// Reset. It never assigns true to the owner.
        /// </summary>
        [LocalizableCategory("Category_Standard", typeof(StyleFieldResources))]
        [LocalizableDisplayName("DisplayName_EnableNoneButton", typeof(StyleFieldResources))]
        [DefaultValue(true)]
        [TypeConverter(typeof(BooleanLocalizedConverter))]
        public bool EnableNoneButton
        {
            get { return Owner.EnableNoneButton; }
            set { Owner.EnableNoneButton = value; }
        }
    }
}
