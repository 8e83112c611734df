using Zeta.EnterpriseLibrary.Common;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Assets;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.PageItems;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.AccessControl;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.Versioning;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.Styles.FieldDefinitions {
/// <summary>
/// Represents a page item select field for a WebStyle.
/// </summary>
public class WebStyleFieldDefinitionPageItemSelect : WebStyleFieldDefinitionBase {

//-------------------------------------------------------------
//  Constructor
//-------------------------------------------------------------

    /// <summary>Initializes a new instance of the WebStyleFieldDefinitionPageItemSelect class.</summary>
    /// <param name="style">The WebStyle for the field.</param>
    public WebStyleFieldDefinitionPageItemSelect(WebStyleBase style)
        : base(StyleFieldType.PageItemSelect, style) {
    }

//-------------------------------------------------------------
//  Methods
//-------------------------------------------------------------

    /// <summary>Returns a string which should be display for the specified field value.</summary>
    /// <param name="fieldValue">The field value.</param>
    /// <returns>A string which should be display for the specified field value.</returns>
    public override string FormatString(object fieldValue) {
        // The value is first turned into a string, so any field value type is accepted; the
        // readable name is resolved against the current web project and the current version, not
        // against the style's own project.
        return WebHelper.GetUserReadableObjectName(
            ConvertHelper.ToString(fieldValue), WebProject.CurrentWebProject, VersioningVersion.CurrentVersion);
    }

//-------------------------------------------------------------
//  Properties
//-------------------------------------------------------------

    /// <summary>Gets whether the field type is an HTML type. Returns false for this class.</summary>
    public override bool IsHtmlFieldType { get { return false; } }
}
} // end of namespace
