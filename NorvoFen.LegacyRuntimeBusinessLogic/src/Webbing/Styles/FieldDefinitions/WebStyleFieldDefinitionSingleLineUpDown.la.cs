/*
 * Defines a single-line numeric up-down field with integer bounds that default to 0 and 100. After
 * the base values are loaded, the bounds are read from the minimumValue and maximumValue
 * attributes. They are written back with invariant culture, so the XML text does not depend on the
 * current locale. The field cannot be resized in height and uses its own property grid provider.
 */
using System.Globalization;
using System.Xml;

using Ralvenor.VoyagerLibrary.Common;

using NorvoFen.CommonInterfaces;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles.FieldDefinitions.GridProvider;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles.FieldDefinitions
{
	public class WebStyleFieldDefinitionSingleLineUpDown : WebStyleFieldDefinitionBase 
	{
		private int _minimumValue;
		private int _maximumValue = 100;

		public WebStyleFieldDefinitionSingleLineUpDown(WebStyleBase style) : 
			base(StyleFieldType.SingleLineUpDown, style) 
		{
		}

		#region Properties
		public override bool IsCapableOfBeingResizedInY { get { return false; } }

		public int MinimumValue
		{
			get
			{
				return this._minimumValue;
			}
			set
			{
				this._minimumValue = value;
			}
		}

		public int MaximumValue
		{
			get
			{
				return this._maximumValue;
			}
			set
			{
				this._maximumValue = value;
			}
		}

		public override bool IsHtmlFieldType
		{
			get { return false; }
		}

		public override StyleFieldDefinitionPropertyGridProviderBase PropertyGridProvider
		{
			get { return new StyleFieldDefinitionSingleLineUpDownPropertyGridProvider(this); }
		}
		#endregion Properties

		#region Methods
		public override void LoadValues(XmlNode root)
		{
			base.LoadValues(root);

			if (root.Attributes != null)
			{
				// The attribute names are case-sensitive and must match the names that StoreValues
				// writes, or the bounds will not round-trip.
				XmlHelper.ReadAttribute(CultureInfo.InvariantCulture, out this._minimumValue, root.Attributes["minimumValue"]);
				XmlHelper.ReadAttribute(CultureInfo.InvariantCulture, out this._maximumValue, root.Attributes["maximumValue"]);
			}
		}

		public override void StoreValues(XmlElement root) 
		{
			base.StoreValues(root);

			root.SetAttribute("minimumValue", this._minimumValue.ToString(CultureInfo.InvariantCulture));
			root.SetAttribute("maximumValue", this._maximumValue.ToString(CultureInfo.InvariantCulture));
		}
		#endregion Methods
	}
}
