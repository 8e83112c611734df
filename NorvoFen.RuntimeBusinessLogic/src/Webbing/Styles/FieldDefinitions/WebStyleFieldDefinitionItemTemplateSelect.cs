using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.Webbing.Misc;
using NorvoFen.RuntimeBusinessLogic.Webbing.Styles.FieldDefinitions.GridProvider;
using NorvoFen.RuntimeBusinessLogic.Webbing.Styles.FieldDefinitions.Helper;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Styles.FieldDefinitions
{
	///<summary>
	///Defines an item template select field.
	///</summary>
	public class WebStyleFieldDefinitionItemTemplateSelect : WebStyleFieldDefinitionBase
	{
		///<summary>
		///Creates a new field definition.
		///</summary>
		public WebStyleFieldDefinitionItemTemplateSelect(WebStyleBase style)
			: base(StyleFieldType.ItemTemplateSelect, style)
		{
			// The default display name comes from the resource string, so it follows the UI
			// language rather than being fixed in code.
			Name = Properties.Resources.SR_WebStyleFieldDefinitionItemTemplateSelect_WebStyleFieldDefinitionItemTemplateSelect_View;
		}

		/// <summary>
		/// Gets whether this element can be resized as the user wants to reconfigure a page. Never for this element type.
		/// </summary>
		public override bool IsCapableOfBeingResizedInY
		{
			get { return false; }
		}

		/// <summary>
		/// Gets whether this field type holds HTML.
		/// </summary>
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
				// A new general-purpose grid provider is built on every read, so callers should
				// not expect the same instance twice.
				return new StyleFieldDefinitionPropertyGridProviderGeneralPurposeBase(this);
			}
		}

	}

}
