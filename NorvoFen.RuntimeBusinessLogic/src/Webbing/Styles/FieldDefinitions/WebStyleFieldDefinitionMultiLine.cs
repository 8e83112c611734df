using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.Webbing.Styles.FieldDefinitions.GridProvider;
using NorvoFen.RuntimeBusinessLogic.Webbing.Styles.FieldDefinitions.Helper;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Styles.FieldDefinitions
{
	///<summary>
	///Defines a multiline field.
	///</summary>
	public class WebStyleFieldDefinitionMultiLine : WebStyleFieldDefinitionMultiLineBase
	{
		///<summary>
		///Creates a new field definition.
		///</summary>
		public WebStyleFieldDefinitionMultiLine(WebStyleBase style)
			: base(StyleFieldType.TextBoxMultiLine, style)
		{
		}

		/// <summary>
		/// Gets whether this element can be resized as the user wants to reconfigure a page. Only for this element type.
		/// </summary>
		public override bool IsCapableOfBeingResizedInY
		{
			// This is the only shown field type that reports it can be resized vertically.
			get { return true; }
		}

		/// <summary>
		/// The field is edited in a separate editor and holds HTML; the other multi-line variants
		/// report the same.
		/// </summary>
		public override bool IsExternEditField
		{
			get { return true; }
		}

		public override bool IsHtmlFieldType
		{
			get { return true; }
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

	}

}
