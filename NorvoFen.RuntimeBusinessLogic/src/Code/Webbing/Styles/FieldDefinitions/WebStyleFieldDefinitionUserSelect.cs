/*
 * Field definition for the UserSelect style field type. It shows a stored value as a readable name
 * and reports the field as not HTML.
 */
using NorvoFen.RuntimeBase.Code.Webbing.Styles;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.Versioning;

using Zeta.EnterpriseLibrary.Common;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.Styles.FieldDefinitions
{
    public class WebStyleFieldDefinitionUserSelect : WebStyleFieldDefinitionBase
    {
        #region Constructors
        public WebStyleFieldDefinitionUserSelect(WebStyleBase style): base(StyleFieldType.UserSelect, style)
        {
        }
        #endregion

        #region Overrides
        /// <summary>
        /// Converts the raw value to a string and resolves it to a user-readable name against the
        /// current web project and current versioning version. The output therefore depends on that
        /// ambient context.
        /// </summary>
        public override string FormatString(object fieldValue)
        {
            return WebHelper.GetUserReadableObjectName(ConvertHelper.ToString(fieldValue), WebProject.CurrentWebProject, VersioningVersion.CurrentVersion);
        }
        #endregion

        #region Public properties
        public override bool IsHtmlFieldType
        {
            get
            {
                return false;
            }
        }
        #endregion
    }
}
