using System.ComponentModel;
using NorvoFen.LegacyRuntimeBase.Localization;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.LegacyRuntimeBusinessLogic.Properties;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles.FieldDefinitions.GridProvider
{
    /// <summary>
    /// Adds helper methods and properties for property grids.
    /// </summary>
    public class StyleFieldDefinitionSoapCallPropertyGridProvider : StyleFieldDefinitionPropertyGridProviderBase
    {
        public StyleFieldDefinitionSoapCallPropertyGridProvider(WebStyleFieldDefinitionBase owner)
            : base(owner)
        {            
        }

        /// <summary>
        /// Gets the owner of the current column provider.
        /// </summary>
        [Browsable(false)]
        public new WebStyleFieldDefinitionSoapCall Owner
        {
            // Throws if the owner passed to the constructor is not a soap call field definition.
            get { return (WebStyleFieldDefinitionSoapCall)base.Owner; }
        }

        /// <summary>
        /// Gets or sets the Url.
        /// </summary>
        [Browsable(true)]
        [LocalizableCategory("Str_Category_Settings", typeof(Resources))]
        [LocalizableDisplayName("Str_Url_DisplayName", typeof(Resources))]
        [LocalizableDescription("Str_Url_Description", typeof(Resources))]
        public string Url
        {
            get { return this.Owner.Url; }
            // Writes straight through to the owner, so grid edits change the field definition at
            // once.
            set { this.Owner.Url = value; }
        }
    }
}
