namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.Styles.FieldDefinitions {
	#region Using Directives
	using System;
	using System.Windows.Forms;
	using System.Xml.Serialization;
	using Ralvenor.EnterpriseLibrary.Common;
	using Ralvenor.EnterpriseLibrary.Data;
	using Ralvenor.EnterpriseLibrary.Data.Caching;
	using Ralvenor.EnterpriseLibrary.Tools;

	using NorvoFen.RuntimeBase.Code;
	using NorvoFen.RuntimeBase.Code.App;
	using NorvoFen.RuntimeBase.Code.Caching;
	using NorvoFen.RuntimeBase.Code.Collections;
	using NorvoFen.RuntimeBase.Code.Data;
	using NorvoFen.RuntimeBase.Code.Factories;
	using NorvoFen.RuntimeBase.Code.Model;

	using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Attributes;
	using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Entities;
	using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Database;
	using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Pages;
	using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Pages.Templates;
	using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Pages.Hyperlinks;
	using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Pages.Resources;
	using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects;
	using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects.Publishing.Profiles;
	using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects.Publishing.Deployment;
	using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Querying;
	using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Conversion;
	using NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.LayoutBehaviour;
	using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Styles.FieldDefinitions;
	using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Styles.FieldPositions;
	using NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.Workflow;
	using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Versioning;
	using NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.Publishing;
	using NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.TokenExpanding;
	using NorvoFen.RuntimeBusinessLogic.Properties;
	#endregion

	/// <summary>
	/// Field definition for date values; DateTime values are shown without their time of day.
	/// </summary>
	public class WebStyleFieldDefinitionDateTime :WebStyleFieldDefinitionBase {
		#region construction
		public WebStyleFieldDefinitionDateTime(WebStyleBase style)
			: base(StyleFieldType.DateTime, style) {
		}
		#endregion

		public override string FormatString(object fieldValue) {
			// null passes through as null rather than as an empty string.
			if (fieldValue == null)
				return null;

			if (fieldValue is DateTime) {
				// Only values already typed as DateTime take this path. .Date drops the time, so
				// two values on the same day format alike. "d" is the short date pattern of the
				// current culture, so the text varies with that culture.
				DateTime dateValue = ConvertHelper.ToDateTime(fieldValue).Date;
				string stringValue = dateValue.ToString("d");
				return stringValue;
			}
			else {
				// Any other type, including a date held as a string, is formatted by the base
				// class.
				return base.FormatString(fieldValue);
			}

		}

		public override bool IsHtmlFieldType {
			get { return false; }
		}
	}
}
