using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.RuntimeBusinessLogic.Properties;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Styles.FieldDefinitions
{
	///<summary>
	///A yes/no field; its label is shown inside the formatted value.
	///</summary>
	public class WebStyleFieldDefinitionCheckBox : WebStyleFieldDefinitionBase
	{
		public WebStyleFieldDefinitionCheckBox(WebStyleBase style)
			: base(StyleFieldType.CheckBox, style)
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

		public override string FormatString(object fieldValue, StoreInformation storeInformation)
		{
			return Label + @": " + (ConvertHelper.ToBoolean(fieldValue) ? Resources.Str_Yes : Resources.Str_No);
		}
	}
}
