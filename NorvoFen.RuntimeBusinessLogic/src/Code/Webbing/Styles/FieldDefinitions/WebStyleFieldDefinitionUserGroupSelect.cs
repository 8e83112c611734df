using Zeta.EnterpriseLibrary.Common;
using Zeta.EnterpriseLibrary.Data;
using NorvoFen.RuntimeBusinessLogic.Code.Event;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Bases;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.Versioning;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Styles;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Styles.FieldDefinitions.Helper;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Styles.FieldDefinitions.GridProvider;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.Styles.FieldDefinitions
{
	/// <summary>Defines a user group select field.</summary>
	public class WebStyleFieldDefinitionUserGroupSelect : WebStyleFieldDefinitionBase
	{
		/// <summary>Initializes this instance.</summary>
		/// <param name="style">Tell the style this field belongs to.</param>
		public WebStyleFieldDefinitionUserGroupSelect(WebStyleBase style)
			: base(StyleFieldType.UserGroupSelect, style)
		{
		}

		/// <summary>Formats the string to be stored in the specified value.</summary>
		/// <param name="fieldValue">The value.</param>
		/// <returns>Returns the formatted string to be stored.</returns>
		public override string FormatString(object fieldValue)
		{
			// Stored values are oid strings; they are shown by readable name, and anything not
			// parseable as an oid link is shown unchanged.
			return WebHelper.GetUserReadableObjectName(ConvertHelper.ToString(fieldValue), WebProject.CurrentWebProject, VersioningVersion.CurrentVersion);
		}

		/// <summary>Gets a value indicating whether field is plain text or html.</summary>
		public override bool IsHtmlFieldType
		{
			// The readable name is plain text, so it is not treated as HTML.
			get { return false; }
		}
	}
}
