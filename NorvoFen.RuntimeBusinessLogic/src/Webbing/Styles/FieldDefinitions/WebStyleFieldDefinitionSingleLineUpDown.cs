using System.Xml;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.Webbing.Styles.FieldDefinitions.GridProvider;
using Ralvenor.VoyagerLibrary.Common;
using System.Globalization;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Styles.FieldDefinitions.Helper;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Styles.FieldDefinitions
{
	///<summary>
	///Defines a traditional label and a single line text field with up and down buttons..
	///</summary>
	public class WebStyleFieldDefinitionSingleLineUpDown : WebStyleFieldDefinitionBase
	{
		private int _minimumValue;
		/// <summary>
		/// The range defaults to 0 to 100. Nothing here checks that the minimum stays at or below
		/// the maximum.
		/// </summary>
		private int _maximumValue = 100;

		///<summary>
		///Creates a new field definition.
		///</summary>
		public WebStyleFieldDefinitionSingleLineUpDown(WebStyleBase style)
			: base(StyleFieldType.SingleLineUpDown, style)
		{

		}


		/// <summary>
		/// Gets whether this element can be resized as the user wants to reconfigure a page. Never for this element type.
		/// </summary>
		public override bool IsCapableOfBeingResizedInY
		{
			get { return false; }
		}


		public int MinimumValue
		{
			get { return _minimumValue; }
			set { _minimumValue = value; }
		}

		public int MaximumValue
		{
			get { return _maximumValue; }
			set { _maximumValue = value; }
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
				return new StyleFieldDefinitionSingleLineUpDownPropertyGridProvider(this);
			}
		}


		public override void LoadValues(XmlNode root)
		{
			base.LoadValues(root);

			if (root.Attributes != null)
			{
				// Unlike the other boolean readers, no explicit default is passed, so a missing
				// attribute's result depends on the helper's overload.
				XmlHelper.ReadAttribute(CultureInfo.InvariantCulture, out _minimumValue, root.Attributes["minimumValue"]);
				XmlHelper.ReadAttribute(CultureInfo.InvariantCulture, out _maximumValue, root.Attributes["maximumValue"]);
			}
		}

		public override void StoreValues(XmlElement root)
		{
			base.StoreValues(root);

			root.SetAttribute("minimumValue", _minimumValue.ToString(CultureInfo.InvariantCulture));
			root.SetAttribute("maximumValue", _maximumValue.ToString(CultureInfo.InvariantCulture));
		}


	}

}
