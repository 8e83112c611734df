/*
 * Describes a single-line token edit field that always shows its label and cannot be resized
 * vertically. It formats its value with a plain string conversion instead of the base formatting.
 */
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Core;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Impls;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using Ralvenor.VoyagerLibrary.Common;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Impls
{
    public sealed class WebStyleFieldDefinitionTokenEdit :
          WebStyleFieldDefinitionBaseSingleLine
    {
        public WebStyleFieldDefinitionTokenEdit(IArticleStyleLike style)
            : base(StyleFieldType.TokenEdit, style)
        {
        }

        public override bool IsCapableOfBeingResizedInY
        {
            get { return false; }
        }

        public override bool IsHtmlFieldType
        {
            get { return false; }
        }

        /// <summary>
        /// Forced to true whatever the base class would decide.
        /// </summary>
        public override bool WantShowLabel
        {
            get { return true; }
        }

        public override StyleFieldDefinitionPropertyGridProviderBase PropertyGridProvider
        {
            get
            {
                return new StyleFieldDefinitionPropertyGridProviderTokenEdit(this);
            }
        }

        /// <summary>
        /// Skips the base formatting and converts the value directly with ConvertHelper.ToString. A
        /// null result becomes an empty string, so callers never receive null.
        /// </summary>
        public override string FormatString(object fieldValue, WebProject webProject)
        {
            return ConvertHelper.ToString(fieldValue) ?? string.Empty;
        }
    }
}
