/*
 * Defines a page item selection field that cannot be resized in height, is not an HTML field and
 * uses the general-purpose property grid provider.
 */
using Ralvenor.VoyagerLibrary.Common;

using NorvoFen.CommonInterfaces;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Misc;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles.FieldDefinitions.GridProvider;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles.FieldDefinitions
{
	public class WebStyleFieldDefinitionPageItemSelect : WebStyleFieldDefinitionBase 
	{
		public WebStyleFieldDefinitionPageItemSelect(WebStyleBase style) : 
			base(StyleFieldType.PageItemSelect, style) 
		{
		}

		#region Properties
		public override bool IsCapableOfBeingResizedInY { get { return false; } }

		public override bool IsHtmlFieldType
		{
			get { return false; }
		}

		public override StyleFieldDefinitionPropertyGridProviderBase PropertyGridProvider
		{
			get { return new StyleFieldDefinitionPropertyGridProviderGeneralPurposeBase(this); }
		}
		#endregion Properties

		#region Methods
		/// <summary>
		/// The stored value is converted to text and passed, together with the project's
		/// NonWidgetsWebProject, to WebHelper.GetUserReadableObjectName, and that result is
		/// returned as the display string.
		/// </summary>
		public override string FormatString(object fieldValue, StoreInformation storeInformation)
		{
			return WebHelper.GetUserReadableObjectName(ConvertHelper.ToString(fieldValue), this.WebProject.NonWidgetsWebProject);
		}
		#endregion Methods
	}
}
