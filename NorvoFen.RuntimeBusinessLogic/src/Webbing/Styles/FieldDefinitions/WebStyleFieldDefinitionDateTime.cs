using System;
using System.Drawing;
using System.Xml;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.RuntimeBusinessLogic.Properties;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Misc;
using NorvoFen.RuntimeBusinessLogic.Webbing.Styles.FieldDefinitions.GridProvider;
using NorvoFen.RuntimeBusinessLogic.Webbing.Styles.FieldDefinitions.Helper;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Styles.FieldDefinitions {
	#region Using Directives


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

		public override string FormatString(object fieldValue, StoreInformation storeInformation) {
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
				return base.FormatString(fieldValue, storeInformation);
			}

		}

		public override bool IsCapableOfBeingResizedInY => false;

		public override bool IsHtmlFieldType {
			get { return false; }
		}
	}
}
