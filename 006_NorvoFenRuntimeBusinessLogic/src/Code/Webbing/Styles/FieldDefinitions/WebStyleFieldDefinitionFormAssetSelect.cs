using NorvoFen.RuntimeBase.Code.Model;
using NorvoFen.RuntimeBase.Code.PlugInConnecting;
using NorvoFen.RuntimeBase.Code.Sys;
using NorvoFen.RuntimeBusinessLogic.Code.Rendering.Images;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.Versioning;
using Zeta.EnterpriseLibrary.Common;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.Styles.FieldDefinitions
{
	public class WebStyleFieldDefinitionFormAssetSelect : WebStyleFieldDefinitionBase
	{
		public WebStyleFieldDefinitionFormAssetSelect(WebStyleBase style)
			: base(StyleFieldType.FormAssetSelect, style)
		{
		}

		/// <summary>
		/// A null value is converted to a string and resolved to a readable name against the
		/// current project and version, not the style's own project.
		/// </summary>
		public override string FormatString(object fieldValue)
		{
			return
				WebHelper.GetUserReadableObjectName(
					ConvertHelper.ToString(fieldValue),
					WebProject.CurrentWebProject,
					VersioningVersion.CurrentVersion);
		}

		/// <summary>
		/// The formatted name is treated as plain text, not as HTML.
		/// </summary>
		public override bool IsHtmlFieldType
		{
			get
			{
				return false;
			}
		}
	}
}
