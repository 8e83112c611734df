/*
 * Defines a user selection field that cannot be resized in height, is not an HTML field and uses
 * the general-purpose property grid provider.
 */
using Ralvenor.VoyagerLibrary.Common;

using NorvoFen.CommonInterfaces;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Misc;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles.FieldDefinitions.GridProvider;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles.FieldDefinitions
{
	public class WebStyleFieldDefinitionUserSelect : WebStyleFieldDefinitionBase 
	{
		public WebStyleFieldDefinitionUserSelect(WebStyleBase style) : 
			base(StyleFieldType.UserSelect, style) 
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
		/// The stored value is turned into text and passed, together with the project's
		/// NonWidgetsWebProject, to WebHelper.GetUserReadableObjectName, whose result is returned
		/// for display.
		/// </summary>
		public override string FormatString(object fieldValue, StoreInformation storeInformation)
		{
			return WebHelper.GetUserReadableObjectName(ConvertHelper.ToString(fieldValue), this.WebProject.NonWidgetsWebProject);
		}
		#endregion Methods
	}
}
