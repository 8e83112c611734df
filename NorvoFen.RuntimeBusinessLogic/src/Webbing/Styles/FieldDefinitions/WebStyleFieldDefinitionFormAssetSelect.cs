/*
 * Defines the style field type for selecting an asset in a form: its value is shown as a
 * user-readable object name, and it cannot be resized vertically and is not an HTML field.
 */
using System;
using System.Drawing;
using System.Xml;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.RuntimeBusinessLogic.Properties;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Misc;
using NorvoFen.RuntimeBusinessLogic.Webbing.Styles.FieldDefinitions.GridProvider;
using NorvoFen.RuntimeBusinessLogic.Webbing.Styles.FieldDefinitions.Helper;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Styles.FieldDefinitions
{
	public class WebStyleFieldDefinitionFormAssetSelect : WebStyleFieldDefinitionBase
	{
		public WebStyleFieldDefinitionFormAssetSelect(WebStyleBase style)
			: base(StyleFieldType.FormAssetSelect, style)
		{
		}

		/// <summary>
		/// The value's string form is resolved against the NonWidgetsWebProject of the field's
		/// project.
		/// </summary>
		public override string FormatString(object fieldValue, StoreInformation storeInformation)
		{
			return
				WebHelper.GetUserReadableObjectName(
					ConvertHelper.ToString(fieldValue),
					WebProject.NonWidgetsWebProject);
		}

		public override bool IsCapableOfBeingResizedInY => false;

		public override bool IsHtmlFieldType
		{
			get
			{
				return false;
			}
		}
	}
}
