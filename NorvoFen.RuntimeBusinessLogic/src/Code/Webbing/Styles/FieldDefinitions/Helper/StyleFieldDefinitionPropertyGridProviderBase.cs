using System.ComponentModel;
using NorvoFen.RuntimeBase.Code.Localization;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Properties;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.Styles.FieldDefinitions.Helper
{
    /// <summary>
    /// Adds helper methods and properties for property grids.
    /// </summary>
    public class StyleFieldDefinitionPropertyGridProviderBase
    {
        /// <summary>
        /// Never changes after construction; derived providers cast it to their own field type.
        /// </summary>
        private readonly WebStyleFieldDefinitionBase _owner;

        public StyleFieldDefinitionPropertyGridProviderBase(WebStyleFieldDefinitionBase owner)
        {
            this._owner = owner;                        
        }

        /// <summary>
        /// Gets the owner of the current column provider.
        /// </summary>
        [Browsable(false)]
        public WebStyleFieldDefinitionBase Owner
        {
            get { return this._owner; }
        }
    }
}
