using NorvoFen.CommonInterfaces;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Misc;
using NorvoFen.RuntimeBusinessLogic.Webbing.Styles.FieldDefinitions.GridProvider;
using NorvoFen.RuntimeBusinessLogic.Webbing.Styles.FieldDefinitions.Helper;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Styles.FieldDefinitions
{
	///<summary>
	///Defines a page item select field.
	///</summary>
	public class WebStyleFieldDefinitionPageItemSelect : WebStyleFieldDefinitionBase
	{
		///<summary>
		///Creates a new field definition.
		///</summary>
		public WebStyleFieldDefinitionPageItemSelect(WebStyleBase style)
			: base(StyleFieldType.PageItemSelect, style)
		{
		}

		/// <summary>
		/// Gets whether this element can be resized as the user wants to reconfigure a page. Never for this element type.
		/// </summary>
		public override bool IsCapableOfBeingResizedInY
		{
			get { return false; }
		}

		public override bool IsHtmlFieldType
		{
			get { return false; }
		}

		/// <summary>
		/// A provider for a property grid.
		/// </summary>
		public override StyleFieldDefinitionPropertyGridProviderBase PropertyGridProvider
		{
			get
			{
				return new StyleFieldDefinitionPropertyGridProviderGeneralPurposeBase(this);
			}
		}

		/// <summary>
		/// Formats the string for a publishing project.
		/// </summary>
		public override string FormatString(object fieldValue, StoreInformation storeInformation)
		{
			// A stored object reference is published as its readable name, looked up in the
			// project's non-widgets web project.
			return WebHelper.GetUserReadableObjectName(
				ConvertHelper.ToString(fieldValue),
				WebProject.NonWidgetsWebProject);
		}
	}

}
